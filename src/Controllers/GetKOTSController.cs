/*
 * Returns the distinct order numbers of open orders (STS 'O') for one table at a POS outlet and
 * property. It uses a parameterised query on its own connection, and any exception yields null.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using MobileApi.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;

namespace MobileApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class GetKOTSController : ControllerBase
    {
        [HttpGet]
        public List<string> Get(string tbl, string pos, string propertyid)
        {
            try
            {
                using SqlConnection conn = new SqlConnection(global.Getconnectionstring());
                conn.Open();
                List<string> TM = new List<string>();
                // The inputs are bound as parameters, with null becoming "", so no quote doubling
                // is needed.
                SqlDataAdapter da = new SqlDataAdapter("select distinct Order_No  from POS_ORDER_TRN where Property_ID=@propertyid and POSID=@pos and TBL=@tbl and STS='O'", conn);
                da.SelectCommand.Parameters.AddWithValue("@propertyid", propertyid ?? "");
                da.SelectCommand.Parameters.AddWithValue("@pos", pos ?? "");
                da.SelectCommand.Parameters.AddWithValue("@tbl", tbl ?? "");
                DataSet ds = new DataSet();
                da.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    TM.Add(dr["Order_No"].ToString());
                }
                // The using declaration also disposes the connection when the method exits,
                // including the exception path that skips this Close.
                conn.Close();
                return TM;
            }
            catch (Exception ex)
            {
                // Null, not an empty list, is how this endpoint signals failure.
                return null;
            }
        }
    }
}
