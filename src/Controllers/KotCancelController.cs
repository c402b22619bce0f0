/*
 * Cancels a KOT: it reads the business date from POS_config and calls the OrderTrnCancel stored
 * procedure with the order number, table, POS, user and property from the posted order, then
 * returns "OK", or "Error" with the exception message.
 */
using Microsoft.AspNetCore.Mvc;
using MobileApi.Model;
namespace MobileApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class KotCancelController : ControllerBase
    {
        [HttpPost]
        public trnstatus Post(BillGeneration ordstr)
        {
            try
            {
                using System.Data.SqlClient.SqlConnection objConn = new System.Data.SqlClient.SqlConnection();
                System.Data.SqlClient.SqlCommand objCmd = new System.Data.SqlClient.SqlCommand();
                objConn.ConnectionString = global.Getconnectionstring();
                objConn.Open();
                // DateTime.Now stays in use only when POS_config has no row.
                DateTime sys_date = DateTime.Now;
                objCmd.CommandText = "Select sys_date from POS_config";
                objCmd.Connection = objConn;
                System.Data.SqlClient.SqlDataReader objRd = objCmd.ExecuteReader();
                if (objRd.Read())
                {
                    sys_date = Convert.ToDateTime(objRd[0]);
                }
                objRd.Dispose();
                objCmd.Dispose();
                System.Data.SqlClient.SqlCommand objCmd2 = new System.Data.SqlClient.SqlCommand("OrderTrnCancel", objConn);
                objCmd2.CommandType = System.Data.CommandType.StoredProcedure;
                objCmd2.Parameters.Add("@Remark", System.Data.SqlDbType.NVarChar).Value = ordstr.orderremark;
                objCmd2.Parameters.Add("@tbl", System.Data.SqlDbType.NVarChar).Value = ordstr.tbl;
                objCmd2.Parameters.Add("@ORDNO", System.Data.SqlDbType.NVarChar).Value = ordstr.orderno;
                // The date is sent as a yyyy/MM/dd string, dropping the time of day.
                objCmd2.Parameters.Add("@dt", System.Data.SqlDbType.DateTime).Value = sys_date.ToString("yyyy/MM/dd");
                // POS and Propertyid are sent as NVarChar here, while OrderTrnMod takes them as
                // Int.
                objCmd2.Parameters.Add("@POS", System.Data.SqlDbType.NVarChar).Value = ordstr.pos;
                objCmd2.Parameters.Add("@uid", System.Data.SqlDbType.NVarChar).Value = ordstr.uid;
                objCmd2.Parameters.Add("@Propertyid", System.Data.SqlDbType.NVarChar).Value = ordstr.propertyid;
                // printflag and IPADD are the same fixed "R" and "TABLET" that KOTModifyController
                // sends.
                objCmd2.Parameters.Add("@printflag", System.Data.SqlDbType.NVarChar).Value = "R";
                objCmd2.Parameters.Add("@IPADD", System.Data.SqlDbType.NVarChar).Value = "TABLET";
                objCmd2.ExecuteNonQuery();
                objConn.Close();
                objConn.Dispose();
                trnstatus trn = new trnstatus();
                trn.status = "OK";
                // A successful cancel returns the same "Kot Saved " message as a modify.
                trn.message = "Kot Saved ";
                return trn;
            }
            catch (Exception e)
            {
                trnstatus trn = new trnstatus();
                trn.status = "Error";
                trn.message = e.Message;
                return trn;
            }
        }


    }
}
