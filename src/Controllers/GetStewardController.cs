/*
 * Lists the staff of a property from POS_EMP_MST as user id and name pairs. Any failure returns an
 * empty list.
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
    public class GetStewardController : ControllerBase
    {
        [HttpGet]
        public List<steward> Get(int id)
        {
            try
            {
                using SqlConnection con = new SqlConnection(global.Getconnectionstring());
                con.Open();
                // id is an int, so its text is placed directly inside the quotes.
                SqlDataAdapter se = new SqlDataAdapter("select UserID,Name from POS_EMP_MST where Property_ID='" + id + "'", con);
                DataSet ds = new DataSet();
                se.Fill(ds);
                List<steward> lt = new List<steward>();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    steward s = new steward();
                    s.code =dr["UserID"].ToString();
                    s.name = dr["Name"].ToString();
                    lt.Add(s);
                }
                // The using declaration also closes the connection when an exception skips this
                // line.
                con.Close();
                return lt;
            }
            catch (Exception ex)
            {
                // An empty list here means an error looks the same as a property with no staff.
                List<steward> lt = new List<steward>();
                return lt;
            }
        }

    }
}
