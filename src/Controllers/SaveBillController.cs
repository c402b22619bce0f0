/*
 * Saves a bill from a list of order lines. It reads the business date from POS_config, adds a
 * zeroed tax row for each active tax code, sorts the posted lines into item and variant tables by
 * item type, and calls the BillSaveNew stored procedure with fixed defaults. The bill numbers come
 * back as a caret-separated string in the @bl output parameter and are rewritten as a comma list
 * in the reply. A single connection serves the date read, the per-line lookups in POS_ITEM_MST and
 * the procedure call. Exceptions are returned as status "Error" with the exception message.
 */
using System;
using System.ComponentModel.Design;
using System.Data;
using System.Data.SqlClient;
using MobileApi;
using Microsoft.AspNetCore.Mvc;
using MobileApi.Model;

namespace MobileApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class SaveBillController : ControllerBase
    {
        [HttpPost]
        public MobileApi.Model.trnstatus Post(MobileApi.Model.BillGeneration ordstr)
        {

            try
            {
                // These are the four tables for the table-valued parameters. The settlement table
                // is passed with no rows.
                DataTable itm = MobileApi.Model.global.Item();
                DataTable veritm = MobileApi.Model.global.variantitem();
                DataTable ttax = MobileApi.Model.global.TaxTrn();
                DataTable sett = MobileApi.Model.global.Settlement();
                using SqlConnection cn = new SqlConnection();
                cn.ConnectionString = MobileApi.Model.global.Getconnectionstring();
                cn.Open();
                DateTime sysdate = DateTime.Now;
                SqlCommand scmd = new SqlCommand();
                scmd.CommandText = "Select sys_date from POS_config";
                scmd.Connection = cn;
                SqlDataReader dr = scmd.ExecuteReader();
                // When POS_config has no row, the save falls back to the server clock.
                if (dr.Read())
                {
                    sysdate = Convert.ToDateTime(dr[0]);
                }
                dr.Dispose();
                scmd.Dispose();
                DataSet ds = MobileApi.Model.global.getdataset("Select * from POS_TaxCode where Status='A'", "tbl");
                foreach (DataRow dr3 in ds.Tables[0].Rows)
                {
                    DataRow dr1 = ttax.NewRow();
                    dr1["TaxCode"] = dr3["ID"].ToString();
                    dr1["TaxName"] = dr3["TaxName"].ToString();
                    dr1["Taxable"] = 0;
                    dr1["Tax"] = 0;
                    dr1["TaxType"] = dr3["TaxType"].ToString();
                    ttax.Rows.Add(dr1);

                }
                // Lines are routed by itemtype. "C", "I" and "D" go to the item table when
                // itemname is not "", "V" goes to the variant table, and any other type is
                // dropped.
                foreach (MobileApi.Model.OrderItem ord in ordstr.item)
                {
                    if (ord.itemtype == "C" || ord.itemtype == "I" || ord.itemtype == "C")
                    {
                        // A line whose name is "" is skipped, but a null name still passes this
                        // check.
                        if (ord.itemname != "")
                        {
                            DataRow dr1 = itm.NewRow();
                            dr1["ORD_NO"] = ord.orderno;
                            dr1["ITEMID"] = ord.itemcode;
                            dr1["ITEM_QTY"] = ord.itemqty;
                            dr1["ITEM_RATE"] = ord.itemrate;
                            dr1["DISC"] = ord.itemdisc;
                            dr1["TAXID"] = ord.itemtaxstru;
                            dr1["Remark"] = "";
                            dr1["Grp"] = ord.groupcode;
                            dr1["ITEM_TYP"] = ord.itemtype;
                            dr1["SN"] = ord.SN;
                            dr1["Extra2"] = ord.Extra2;
                            dr1["ACT_RATE"] = ord.itemrate;
                            dr1["COMP_TYPE"] = ord.comptype;
                            dr1["STS"] = ord.sts;
                            // Extra1 is copied only when POS_ITEM_MST marks the item with
                            // Item_Open true. This means one extra query per line on the shared
                            // connection.
                            SqlDataAdapter da1 = new SqlDataAdapter("select Item_Open from POS_ITEM_MST where ID=@id", cn);
                            da1.SelectCommand.Parameters.AddWithValue("@id", ord.itemcode ?? "");
                            DataSet ds1 = new DataSet();
                            da1.Fill(ds1);
                            foreach (DataRow dr11 in ds1.Tables[0].Rows)
                            {


                                // Convert.ToBoolean throws on a DBNull Item_Open value, and the
                                // outer catch then turns that into an "Error" reply.
                                if (Convert.ToBoolean(dr11[0]))
                                {
                                    dr1["Extra1"] = ord.Extra1;

                                }
                            }
                            itm.Rows.Add(dr1);
                        }
                    }
                    else if (ord.itemtype == "D")
                    {

                        // "D" lines fill the same columns and run the same Item_Open check as the
                        // branch above.
                        if (ord.itemname != "")
                        {
                            DataRow dr1 = itm.NewRow();
                            dr1["ORD_NO"] = ord.orderno;
                            dr1["ITEMID"] = ord.itemcode;
                            dr1["ITEM_QTY"] = ord.itemqty;
                            dr1["ITEM_RATE"] = ord.itemrate;
                            dr1["DISC"] = ord.itemdisc;
                            dr1["TAXID"] = ord.itemtaxstru;
                            dr1["Remark"] = "";
                            dr1["Grp"] = ord.groupcode;
                            dr1["ITEM_TYP"] = ord.itemtype;
                            dr1["SN"] = ord.SN;
                            dr1["Extra2"] = ord.Extra2;
                            dr1["ACT_RATE"] = ord.itemrate;
                            dr1["COMP_TYPE"] = ord.comptype;
                            dr1["STS"] = ord.sts;
                            SqlDataAdapter da1 = new SqlDataAdapter("select Item_Open from POS_ITEM_MST where ID=@id", cn);
                            da1.SelectCommand.Parameters.AddWithValue("@id", ord.itemcode ?? "");
                            DataSet ds1 = new DataSet();
                            da1.Fill(ds1);
                            foreach (DataRow dr11 in ds1.Tables[0].Rows)
                            {


                                if (Convert.ToBoolean(dr11[0]))
                                {
                                    dr1["Extra1"] = ord.Extra1;

                                }
                            }
                            itm.Rows.Add(dr1);
                        }
                    }
                    else if (ord.itemtype == "V")
                    {
                        // In a variant line, itemcode carries the variant ID and Extra2 the parent
                        // item's ID. Quantity comes from the line instead of being fixed at 1.
                        DataRow dr1 = veritm.NewRow();
                        dr1["VariantID"] = ord.itemcode;
                        dr1["Itemid"] = ord.Extra2;
                        dr1["SN"] = ord.SN;
                        dr1["Item_Rate"] = ord.itemrate;
                        dr1["QTY"] = ord.itemqty;
                        veritm.Rows.Add(dr1);
                    }
                }


                SqlCommand cmd = new SqlCommand("BillSaveNew", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Remark", SqlDbType.NVarChar).Value = "";
                cmd.Parameters.Add("@tbl", SqlDbType.NVarChar).Value = ordstr.tbl;
                cmd.Parameters.Add("@uid", SqlDbType.NVarChar).Value = ordstr.uid;
                cmd.Parameters.Add("@GUEST", SqlDbType.NVarChar).Value = "";
                cmd.Parameters.Add("@cardNo", SqlDbType.NVarChar).Value = "";
                cmd.Parameters.Add("@propertyid", SqlDbType.Int).Value = ordstr.propertyid;
                cmd.Parameters.Add("@pos", SqlDbType.Int).Value = ordstr.pos;
                // The date is sent as "yyyy/MM/dd" text, so only the date part of sysdate reaches
                // the procedure.
                cmd.Parameters.Add("@dt", SqlDbType.DateTime).Value = sysdate.ToString("yyyy/MM/dd");
                cmd.Parameters.Add("@GFlag", SqlDbType.NVarChar).Value = "N";

                cmd.Parameters.Add("@redeempoint", SqlDbType.Float).Value = 0;

                cmd.Parameters.Add("@stw", SqlDbType.NVarChar).Value = ordstr.stw;
                cmd.Parameters.Add("@pax", SqlDbType.Int).Value = ordstr.cvr;
                // This endpoint sends print flag "R", while OrderBillController sends "N".
                cmd.Parameters.Add("@printflag", SqlDbType.NVarChar).Value = "R";
                cmd.Parameters.Add("@comptype", SqlDbType.NVarChar).Value = "";


                // No TypeName is set on these table-valued parameters; for a stored procedure call
                // SqlClient takes the table type from the procedure's declared parameter.
                cmd.Parameters.AddWithValue("@tmpitem", itm);
                cmd.Parameters.AddWithValue("@tmpvariant", veritm);
                cmd.Parameters.AddWithValue("@tmptax", ttax);
                cmd.Parameters.AddWithValue("@tmpsett", sett);
                cmd.Parameters.AddWithValue("@packingcharge", 0);
                cmd.Parameters.AddWithValue("@deliverycharge", 0);

                cmd.Parameters.Add("@IPADD", SqlDbType.NVarChar).Value = "TABLET";
                cmd.Parameters.Add("@SHIFT", SqlDbType.NVarChar).Value = "SHIFT1";
                // This output parameter holds up to 100 characters: the bill numbers joined by
                // '^'.
                SqlParameter prmout = new SqlParameter("@bl", SqlDbType.NVarChar);
                prmout.Size = 100;

                prmout.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(prmout);
                cmd.ExecuteNonQuery();

                // For example, "B1^B2" becomes "B1,B2,". Every piece gets a trailing comma, and a
                // DBNull value gives "" and so a lone ",".
                string[] billno = prmout.Value.ToString().Split("^");
                string bills = "";
                foreach (string b in billno)
                {
                    bills += b + ",";
                }
                cn.Close();
                cn.Dispose();
                return new MobileApi.Model.trnstatus { status = "OK", message = "Bill Saved With Bill No.: " + bills };
            }
            catch (Exception ex)
            {
                return new MobileApi.Model.trnstatus { status = "Error", message = ex.Message };
            }
        }
    }
}
