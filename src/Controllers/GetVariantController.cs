/*
 * Returns the variants priced for one property at the POS linked to the calling device, together
 * with each variant's group, quantity flag, default flag and rate.
 */
using Microsoft.AspNetCore.Mvc;
using System.Data;
using System.Data.SqlClient;
using MobileApi.Model;
namespace MobileApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class GetVariantController : ControllerBase
    {
        [HttpGet]
        public List<Variant> Get(int propertyid,string deviceid)
        {
             List<Variant> variant = new List<Variant>();
             DataSet ds = new DataSet();
             using (SqlConnection objConn = new SqlConnection(global.Getconnectionstring()))
             {
                 // Only rates whose Property_ID matches and whose POSID is mapped to this DeviceID
                 // in POS_Device_Setup are joined, so an unmapped device gets an empty list.
                 SqlDataAdapter ada = new SqlDataAdapter("select a.GRP_CODE,a.variant_code,a.Variant_Name,a.Qty,a.is_Defa,b.Variant_rate from POS_Variant a,POS_Variant_rate b where a.VARIANT_CODE =b.VARIANT_CODE and  b.Property_ID=@propertyid   and b.POSID in(Select POSID from POS_Device_Setup where DeviceID=@deviceid)", objConn);
                 ada.SelectCommand.Parameters.AddWithValue("@propertyid", propertyid.ToString());
                 // A missing deviceid is sent as an empty string, so it matches only setup rows
                 // stored with an empty DeviceID.
                 ada.SelectCommand.Parameters.AddWithValue("@deviceid", deviceid ?? "");
                 // Fill opens and closes the connection itself, and the rows are read after the
                 // connection is disposed.
                 ada.Fill(ds);
             }
             foreach (DataRow dr in ds.Tables[0].Rows)
             {
                 Variant var = new Variant();
                 // Parsing through ToString makes a null code fail with a FormatException rather
                 // than become zero.
                 var.Grp_Code = Convert.ToInt32(dr["Grp_Code"].ToString());
                 var.Variant_Code= Convert.ToInt32(dr["Variant_Code"].ToString());
                 var.Variant_Name = dr["Variant_Name"].ToString();
                 // A DBNull Qty prints as empty and becomes false; any other text must read "True"
                 // or "False" (any case), or Convert.ToBoolean throws.
                 if (dr["Qty"].ToString() != "")
                 {
                     var.Qty = Convert.ToBoolean(dr["Qty"].ToString());
                 }
                 else
                 {
                     var.Qty = false;
                 }
                 if (dr["Is_Defa"].ToString() != "")
                 {
                     var.Is_Defa = Convert.ToBoolean(dr["Is_Defa"].ToString());
                 }
                 else
                 {
                     var.Is_Defa = false;
                 }
                 // A null Variant_rate fails the parse, so every joined rate row must carry a
                 // value.
                 var.Rate = Convert.ToDouble(dr["Variant_rate"].ToString());
                 variant.Add(var);
             }
            return variant;
        }
    }
}
