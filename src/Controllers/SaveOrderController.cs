/*
 * Accepts a posted order, flattens its items and their variant selections into two DataTables, and
 * hands them with the order header to the OrdTrn stored procedure over one open connection. The
 * business date is read from POS_config first, and the server clock is used only when that query
 * returns no row. The procedure reports the created order numbers through a caret-separated output
 * parameter, which is reshaped into a comma list for the response. Any exception is caught and
 * returned as a status of "false" carrying the exception message.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Data;
using System.Data.SqlClient;

namespace MobileApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class SaveOrderController : ControllerBase
    {
        [HttpPost]
        public MobileApi.Model.trnstatus Post(MobileApi.Model.OrderGeneration ordstr)
        {
            try
            {
                using SqlConnection con = new SqlConnection();
                con.ConnectionString = MobileApi.Model.global.Getconnectionstring();
                con.Open();

                // This value is only a fallback. It is replaced by sys_date when POS_config has a
                // row, so orders are stamped with the configured business date.
                DateTime dt = System.DateTime.Now;

                SqlCommand cmd1 = new SqlCommand();
                cmd1.CommandText = "Select sys_date from POS_config";
                cmd1.Connection = con;
                SqlDataReader dr = cmd1.ExecuteReader();
                // Only the first row is read, and any further rows are ignored.
                if (dr.Read())
                {
                    dt = Convert.ToDateTime(dr[0]);
                }
                // The reader is disposed before the next command runs because a connection without
                // multiple active result sets allows only one open reader at a time.
                dr.Dispose();
                cmd1.Dispose();

                // These tables start empty with layouts supplied by global. Every column name
                // assigned below must exist in them.
                DataTable tmpitem = MobileApi.Model.global.Item();
                DataTable tmpvariant = MobileApi.Model.global.variantitem();

                foreach (var ord in ordstr.item)
                { 
                    DataRow dr1 = tmpitem.NewRow();
                    dr1["ITEMID"] = ord.itemcode;
                    dr1["ITEM_QTY"] = ord.itemqty;
                    dr1["ITEM_RATE"] = ord.itemrate;
                    dr1["ACT_RATE"] = ord.itemrate;
                    // A missing discount is stored as 0, so no line reaches the procedure without
                    // a DISC value.
                    if (ord.itemdisc == null)
                    { dr1["DISC"] = 0; }
                    else
                    {dr1["DISC"] = ord.itemdisc; }
                    dr1["TAXID"] = ord.itemtaxstru;
                    dr1["Remark"] = ord.itemremark;
                    dr1["Grp"] = ord.groupcode;
                    dr1["SN"] = ord.SN;
                    // Every line sent through this endpoint is marked as an item, with blank
                    // COMP_TYPE and STS.
                    dr1["Item_Typ"] = "I";
                    dr1["COMP_TYPE"] = "";
                    dr1["STS"] = "";

                    // When Extra1 is not sent, the column keeps its default value.
                    if (ord.Extra1 != null) { dr1["Extra1"] = ord.Extra1; }
                    tmpitem.Rows.Add(dr1);

                    // Variant rows carry the parent item's code and SN so the procedure can tie
                    // them back to their line. Items sent without groups add no variant rows.
                    if (ord.itemgroups != null)
                    {
                        foreach (MobileApi.Model.ItemGroups v in ord.itemgroups)
                        {
                            foreach (MobileApi.Model.Variants v1 in v.variants)
                            {
                                DataRow dr2 = tmpvariant.NewRow();
                                dr2["VARIANTID"] = v1.variantcode;
                                dr2["ITEMID"] = ord.itemcode;
                                dr2["SN"] = ord.SN;
                                dr2["ITEM_RATE"] = v1.rate;
                                dr2["QTY"] = v1.Qty;
                                tmpvariant.Rows.Add(dr2);
                            }
                        }

                    }
                }

                // Optional header fields get defaults before binding: the cover count becomes "0"
                // and the text fields become empty strings.
                if (ordstr.cvr == null) ordstr.cvr = "0";
                if (ordstr.orderremark == null) ordstr.orderremark = "";
                if (ordstr.guestid == null) ordstr.guestid = "";
                if (ordstr.stw == null) ordstr.stw = "";

                SqlCommand cmd = new SqlCommand("OrdTrn", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@propertyid", SqlDbType.NVarChar).Value = ordstr.propertyid;
                cmd.Parameters.Add("@pos", SqlDbType.NVarChar).Value = ordstr.pos;
                cmd.Parameters.Add("@dt", SqlDbType.DateTime).Value = dt;
                cmd.Parameters.Add("@Remark", SqlDbType.NVarChar).Value = ordstr.orderremark;
                cmd.Parameters.Add("@Steward", SqlDbType.NVarChar).Value = ordstr.stw;
                cmd.Parameters.Add("@tbl", SqlDbType.NVarChar).Value = ordstr.tbl;
                cmd.Parameters.Add("@ROOM", SqlDbType.NVarChar).Value = "";
                cmd.Parameters.Add("@PAX", SqlDbType.Int).Value = ordstr.cvr;
                cmd.Parameters.Add("@GUEST", SqlDbType.NVarChar).Value = ordstr.guestid;
                cmd.Parameters.Add("@SHIFT", SqlDbType.NVarChar).Value = "SHIFT1";
                cmd.Parameters.Add("@COMPGUEST", SqlDbType.NVarChar).Value = ordstr.compguest;
                cmd.Parameters.Add("@uid", SqlDbType.NVarChar).Value = ordstr.uid;
                cmd.Parameters.Add("@printflag", SqlDbType.NVarChar).Value = ordstr.printflag;
                // Passing a DataTable through AddWithValue sends it as a structured, table-valued
                // parameter.
                cmd.Parameters.AddWithValue("@tmpitem", tmpitem);
                cmd.Parameters.AddWithValue("@tmpvariant", tmpvariant);
                cmd.Parameters.Add("@IPADD", SqlDbType.NVarChar).Value = "TABLET";
                // This output parameter is capped at 100 characters and receives the order numbers
                // the procedure generated.
                SqlParameter prmout = new SqlParameter("@ORDNN", SqlDbType.NVarChar);
                prmout.Size = 100;
                prmout.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(prmout);

                    cmd.ExecuteNonQuery();

                // For example, an output of "A12^A13^" splits into "A12", "A13" and "". The empty
                // piece is skipped, which builds "A12,A13,", and the trailing comma is then
                // trimmed to give "A12,A13".
                string[] strORef = prmout.Value.ToString().Split('^');
                string refstr = "";
                foreach (string ordno in strORef)
                {
                    if (ordno != "")
                    {
                        refstr = refstr + ordno + ",";
                    }
                }
                // This guards the trim when no order numbers came back, so message is left empty
                // instead.
                if (refstr != "")
                {
                    refstr = refstr.Substring(0, refstr.Length - 1);
                }

                con.Close();
                con.Dispose();

                MobileApi.Model.trnstatus t = new MobileApi.Model.trnstatus();

                t.status = "true";
                t.message = refstr;


                return t;
                    }
            catch(Exception ex)
            {


                // The using declaration still disposes the connection when control leaves the try
                // block through an exception.
                MobileApi.Model.trnstatus t = new MobileApi.Model.trnstatus();

                t.status = "false";
                t.message = ex.Message;

                return t;
            }
        }


        
    }
}
