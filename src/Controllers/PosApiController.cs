/*
 * Lists the POS outlets of one property that POS_Device_Setup assigns to a given device, mapping
 * each row to a PosMaster with code, description and type. Any exception yields an empty list, so
 * the caller sees the same result as when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using MobileApi.Model;
using System.Data.SqlClient;
using System.Data;

namespace MobileApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class PosApiController : ControllerBase
    {
        [HttpGet]
        public List<PosMaster> Get(int id, string deviceid)
        {
            try
            {

                List<MobileApi.Model.PosMaster> posmasters = new List<Model.PosMaster>();
                using SqlConnection cn = new SqlConnection(MobileApi.Model.global.Getconnectionstring());
                cn.Open();
                // The int property ID is written into the SQL text inside quotes. The device ID is
                // bound as a parameter, with null becoming "".
                SqlDataAdapter da = new SqlDataAdapter("select ID,POS_DESC,POS_TYP from POS_POS_MST where  Property_ID='" + id.ToString() + "' and ID in(Select POSID from POS_Device_Setup where DeviceID=@deviceid)", cn);
                da.SelectCommand.Parameters.AddWithValue("@deviceid", deviceid ?? "");

                DataSet ds = new DataSet();

                da.Fill(ds);
                // One PosMaster is produced per matching row, in the order the database returns
                // the rows.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    var pos = new MobileApi.Model.PosMaster();
                    pos.poscode = dr["ID"].ToString();
                    pos.posdesc = dr["POS_DESC"].ToString();
                    pos.postype = dr["POS_TYP"].ToString();
                    posmasters.Add(pos);
                }

                cn.Close();
                return posmasters;
            }
            catch (Exception)
            {
                List<PosMaster> posmasters = new List<Model.PosMaster>();
                return posmasters;
            }
        }
    }
}
