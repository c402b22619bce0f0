/*
 * Looks up the open orders (STS 'O') for one table at one POS and property. It returns their order
 * numbers together with the cover count, steward and guest details. The three query-string values
 * are bound as parameters, with null turned into "". One connection serves both the order query
 * and one guest lookup per order row, and any exception returns null.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using Microsoft.AspNetCore.Mvc;

namespace MobileApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class OrderPullApiController : ControllerBase
    {
        [HttpGet]
        public MobileApi.Model.Orders Get(string tbl, string pos, string propertyid)
        {
            try
            {
                MobileApi.Model.Orders ord = new MobileApi.Model.Orders();
                using SqlConnection cn = new SqlConnection(MobileApi.Model.global.Getconnectionstring());
                cn.Open();
                List<string> lst = new List<string>();
                SqlDataAdapter da1 = new SqlDataAdapter("select *  from POS_ORDER_TRN where Property_ID=@propertyid and POSID=@pos and TBL=@tbl and STS='O'", cn);
                da1.SelectCommand.Parameters.AddWithValue("@propertyid", propertyid ?? "");
                da1.SelectCommand.Parameters.AddWithValue("@pos", pos ?? "");
                da1.SelectCommand.Parameters.AddWithValue("@tbl", tbl ?? "");
                DataSet ds1 = new DataSet();
                da1.Fill(ds1);
                // Each order row overwrites cvr, stw, guestid and guestname, so with several open
                // orders those fields show the last row read, while every order number is
                // collected in lst.
                foreach (DataRow dr1 in ds1.Tables[0].Rows)
                {
                    ord.cvr = Convert.ToInt32(dr1["pax"]);
                    ord.stw = dr1["stw"].ToString();
                    ord.guestid = dr1["guest"].ToString();
                    SqlDataAdapter da2 = new SqlDataAdapter("select *  from POS_GUEST where  ID=@guest", cn);
                    da2.SelectCommand.Parameters.AddWithValue("@guest", dr1["guest"].ToString());
                    DataSet ds2 = new DataSet();
                    da2.Fill(ds2);
                    // guestname stays unset when no POS_GUEST row matches the guest ID.
                    foreach (DataRow dr2 in ds2.Tables[0].Rows)
                    {
                        ord.guestname = dr2["GuestName"].ToString();
                    }
                    lst.Add(dr1["Order_No"].ToString());
                }
                // When there are no open orders, the list is empty and the other fields keep their
                // defaults.
                ord.order = lst;
                cn.Close();

                return ord;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
