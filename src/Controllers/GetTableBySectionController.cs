/*
 * Returns the tables of one section (floor) at a POS outlet, each with a status. Get loads the
 * tables ordered by Ttop, then table number. For each table, findcolor runs two parameterised
 * lookups on the same open connection. Any failure returns an empty list.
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
    public class GetTableBySectionController : ControllerBase
    {
        /// <summary>
        /// Status is "B" when a billed row (sts 'B') exists and "O" when an open order exists. The
        /// order check runs second, so "O" wins when both exist. An empty string means neither
        /// exists.
        /// </summary>
        private string findcolor(string tableNo, SqlConnection conn, string propertyid, string pos)
        {
            string status = "";

            SqlDataAdapter da1 = new SqlDataAdapter("select sts from POS_BILL_TRN where property_id=@propertyid  and POSid=@pos and  tbl=@tbl  and sts='B'", conn);
            da1.SelectCommand.Parameters.AddWithValue("@propertyid", propertyid ?? "");
            da1.SelectCommand.Parameters.AddWithValue("@pos", pos ?? "");
            da1.SelectCommand.Parameters.AddWithValue("@tbl", tableNo ?? "");
            DataSet ds1 = new DataSet();
            da1.Fill(ds1);
            // This loop only tests whether any row exists; every pass sets the same value.
            foreach (DataRow dr1 in ds1.Tables[0].Rows)
            {
                status = "B";
            }


            SqlDataAdapter da2 = new SqlDataAdapter("select sts from POS_ORDER_TRN where property_id=@propertyid  and POSID=@pos and tbl=@tbl and STS='O'", conn);
            da2.SelectCommand.Parameters.AddWithValue("@propertyid", propertyid ?? "");
            da2.SelectCommand.Parameters.AddWithValue("@pos", pos ?? "");
            da2.SelectCommand.Parameters.AddWithValue("@tbl", tableNo ?? "");
            DataSet ds2 = new DataSet();
            da2.Fill(ds2);
            if (ds2.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr2 in ds2.Tables[0].Rows)
                {
                    status = "O";
                }
            }

            return status;
        }

        [HttpGet]
        public List<TableMaster> Get(string propertyid, string poscode,string section)
        {
            try
            {
                using SqlConnection conn = new SqlConnection(global.connectionString);
                conn.Open();
                // The Floor_Desc filter is in the WHERE clause, so tables with no matching floor
                // are dropped: their NULL description never equals the parameter.
                SqlDataAdapter da = new SqlDataAdapter("select a.POSid,Table_No,a.STS,a.STW,b.Floor_Desc from POS_Table_MST a left outer join POS_Floor_Mst b on a.Floor=b.ID where a.Property_id=@propertyid and a.POSID=@poscode and Floor_Desc=@section order  by Ttop,Table_no  ", conn);
                da.SelectCommand.Parameters.AddWithValue("@propertyid", propertyid ?? "");
                da.SelectCommand.Parameters.AddWithValue("@poscode", poscode ?? "");
                da.SelectCommand.Parameters.AddWithValue("@section", section ?? "");
                DataSet ds = new DataSet();
                da.Fill(ds);
                List<TableMaster> TM = new List<TableMaster>();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    TableMaster t = new TableMaster();
                    t.pos = dr["POSid"].ToString();
                    t.table = dr["Table_No"].ToString();
                    // findcolor reuses conn, so the connection must stay open for the whole loop.
                    // Two extra queries run for every table.
                    t.status = findcolor(dr["Table_No"].ToString(), conn, propertyid,dr["POSid"].ToString());
                    t.stw = dr["STW"].ToString();
                    t.section = dr["Floor_Desc"].ToString();
                    TM.Add(t);
                }
                conn.Close();
                return TM;
            }
            catch (Exception ex)
            {
                // Any error yields an empty list, which looks the same as a section with no
                // tables.
                List<TableMaster> TM = new List<TableMaster>();
                return TM;
            }
        }
    }
}
