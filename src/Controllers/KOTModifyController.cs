/*
 * Saves changes to an existing KOT: it loads the business date, fills an item table and a variant
 * table from the posted order lines, then passes both as table-valued parameters to the
 * OrderTrnMod stored procedure over one connection. The client gets status "OK" if the procedure
 * completes, or "Error" with the exception message if any step throws.
 */
using Microsoft.AspNetCore.Mvc;
using MobileApi.Model;
namespace MobileApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class KOTModifyController : ControllerBase
    {
        [HttpPost]
        public trnstatus Post(BillGeneration ordstr)
        {
            try
            {
                // Item and Variant are empty tables from global whose columns the loops below
                // fill; they become the @tmpitem and @tmpvariant parameters.
                System.Data.DataTable Item = global.Item();
                System.Data.DataTable Variant = global.variantitem();
                System.Data.DataRow dr;
                // ttax gets one row per active tax code further down, each starting with zero
                // Taxable and zero Tax amounts.
                System.Data.DataTable ttax = global.TaxTrn();
                using System.Data.SqlClient.SqlConnection objConn = new System.Data.SqlClient.SqlConnection();
                System.Data.SqlClient.SqlCommand objCmd = new System.Data.SqlClient.SqlCommand();
                objConn.ConnectionString = global.Getconnectionstring();
                // objConn is a using declaration, so it is also disposed when an exception jumps
                // to the catch.
                objConn.Open();
                // DateTime.Now is used only if POS_config returns no row; otherwise the first
                // row's sys_date is taken as the business date.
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
                // Each tax code with Status 'A' is copied into ttax with its ID as TaxCode, its
                // name and its type.
                System.Data.DataSet ds3 = global.getdataset("Select * from POS_TaxCode where Status='A'", "tbl");
                foreach (System.Data.DataRow dr3 in ds3.Tables[0].Rows)
                {
                    System.Data.DataRow dr4 = ttax.NewRow();

                    dr4["TaxCode"] = dr3["ID"].ToString();
                    dr4["TaxName"] = dr3["TaxName"].ToString();
                    dr4["Taxable"] = 0;
                    dr4["Tax"] = 0;
                    dr4["TaxType"] = dr3["TaxType"].ToString();


                    ttax.Rows.Add(dr4);
                }
                foreach (OrderItem ord in ordstr.item)
                {
                    if (ord.itemtype == "C" || ord.itemtype == "I" || ord.itemtype == "C")
                    {
                        // Only lines with an empty itemname are skipped; a null itemname is not
                        // equal to "" and is kept.
                        if (ord.itemname != "")
                        {
                            dr = Item.NewRow();
                            dr["ORD_NO"] = ord.orderno;
                            dr["ITEMID"] = ord.itemcode;
                            dr["ITEM_QTY"] = ord.itemqty;
                            dr["ITEM_RATE"] = ord.itemrate;
                            dr["DISC"] = ord.itemdisc;
                            dr["TAXID"] = ord.itemtaxstru;
                            dr["Remark"] = "";
                            dr["Grp"] = ord.groupcode;
                            dr["ITEM_TYP"] = ord.itemtype;
                            dr["SN"] = ord.SN;
                            dr["Extra2"] = ord.Extra2;
                            // ACT_RATE is filled with the same submitted rate as ITEM_RATE.
                            dr["ACT_RATE"] = ord.itemrate;
                            dr["COMP_TYPE"] = ord.comptype;
                            dr["STS"] = ord.sts;
                            System.Data.DataSet ds2 = new System.Data.DataSet();
                            // The item master is queried once per line to find whether the item is
                            // open; Extra1 is copied only when Item_Open is true, and stays unset
                            // if no master row matches.
                            System.Data.SqlClient.SqlDataAdapter ada2 = new System.Data.SqlClient.SqlDataAdapter("select Item_Open from POS_ITEM_MST where ID=@id", objConn);
                            // A null item code is sent as DBNull, which matches no ID, so Extra1
                            // is left unset.
                            ada2.SelectCommand.Parameters.AddWithValue("@id", (object)ord.itemcode ?? DBNull.Value);
                            ada2.Fill(ds2);
                            foreach (System.Data.DataRow dr2 in ds2.Tables[0].Rows)
                            {
                                // Convert.ToBoolean throws on a DBNull Item_Open, which sends the
                                // whole request to the catch.
                                if (Convert.ToBoolean(dr2[0]))
                                {
                                    dr["Extra1"] = ord.Extra1;
                                }
                            }
                            Item.Rows.Add(dr);
                        }
                    }
                    else if (ord.itemtype == "D")
                    {
                        if (ord.itemname != "")
                        {
                            dr = Item.NewRow();
                            dr["ORD_NO"] = ord.orderno;
                            dr["ITEMID"] = ord.itemcode;
                            dr["ITEM_QTY"] = ord.itemqty;
                            dr["ITEM_RATE"] = ord.itemrate;
                            dr["DISC"] = ord.itemdisc;
                            dr["TAXID"] = ord.itemtaxstru;
                            dr["Remark"] = "";
                            dr["Grp"] = ord.groupcode;
                            dr["ITEM_TYP"] = ord.itemtype;
                            dr["SN"] = ord.SN;
                            dr["Extra2"] = ord.Extra2;
                            dr["ACT_RATE"] = ord.itemrate;
                            dr["COMP_TYPE"] = ord.comptype;
                            dr["STS"] = ord.sts;
                            System.Data.DataSet ds2 = new System.Data.DataSet();
                            System.Data.SqlClient.SqlDataAdapter ada2 = new System.Data.SqlClient.SqlDataAdapter("select Item_Open from POS_ITEM_MST where ID=@id", objConn);
                            ada2.SelectCommand.Parameters.AddWithValue("@id", (object)ord.itemcode ?? DBNull.Value);
                            ada2.Fill(ds2);
                            foreach (System.Data.DataRow dr2 in ds2.Tables[0].Rows)
                            {
                                if (Convert.ToBoolean(dr2[0]))
                                {
                                    dr["Extra1"] = ord.Extra1;
                                }
                            }
                            Item.Rows.Add(dr);
                        }
                    }
                    else if (ord.itemtype == "V")
                    {
                        // Variant lines skip the itemname check and keep no order number; Itemid
                        // comes from the line's Extra2, the field item rows store as Extra2.
                        dr = Variant.NewRow();
                        dr["VariantID"] = ord.itemcode;
                        dr["Itemid"] = ord.Extra2;
                        dr["SN"] = ord.SN;
                        dr["Item_Rate"] = ord.itemrate;
                        dr["QTY"] = ord.itemqty;
                        Variant.Rows.Add(dr);
                    }

                }

                System.Data.SqlClient.SqlCommand objCmd2;
                // Everything posted is passed to OrderTrnMod in one call, so the item and variant
                // tables must be complete before it runs.
                objCmd2 = new System.Data.SqlClient.SqlCommand("OrderTrnMod", objConn);
                objCmd2.CommandType = System.Data.CommandType.StoredProcedure;
                objCmd2.Parameters.Add("@pos", System.Data.SqlDbType.Int).Value = ordstr.pos;
                objCmd2.Parameters.Add("@propertyid", System.Data.SqlDbType.Int).Value = ordstr.propertyid;
                // The business date is sent as a yyyy/MM/dd string, which drops the time of day
                // before SqlClient converts it to DateTime.
                objCmd2.Parameters.Add("@dt", System.Data.SqlDbType.DateTime).Value = sys_date.ToString("yyyy/MM/dd");
                objCmd2.Parameters.Add("@Remark", System.Data.SqlDbType.NVarChar).Value = ordstr.orderremark;
                objCmd2.Parameters.Add("@tbl", System.Data.SqlDbType.NVarChar).Value = ordstr.tbl;
                // Room, Guest and COMPGUEST are always empty, and Shift, printflag and IPADD are
                // fixed at "SHIFT1", "R" and "TABLET".
                objCmd2.Parameters.Add("@Room", System.Data.SqlDbType.NVarChar).Value = "";
                objCmd2.Parameters.Add("@Guest", System.Data.SqlDbType.NVarChar).Value = "";
                objCmd2.Parameters.Add("@Pax", System.Data.SqlDbType.Int).Value = ordstr.cvr;
                objCmd2.Parameters.Add("@Shift", System.Data.SqlDbType.NVarChar).Value = "SHIFT1";
                objCmd2.Parameters.Add("@COMPGUEST", System.Data.SqlDbType.NVarChar).Value = "";
                objCmd2.Parameters.Add("@ORDNOM", System.Data.SqlDbType.NVarChar).Value = ordstr.orderno;
                objCmd2.Parameters.Add("@uid", System.Data.SqlDbType.NVarChar).Value = ordstr.uid;
                objCmd2.Parameters.Add("@printflag", System.Data.SqlDbType.NVarChar).Value = "R";
                objCmd2.Parameters.Add("@Steward", System.Data.SqlDbType.NVarChar).Value = ordstr.stw;
                // AddWithValue with a DataTable makes a structured parameter, and its columns map
                // by position to the procedure's table type, so their order must match.
                objCmd2.Parameters.AddWithValue("@tmpitem", Item);
                objCmd2.Parameters.AddWithValue("@tmpvariant", Variant);
                objCmd2.Parameters.Add("@IPADD", System.Data.SqlDbType.NVarChar).Value = "TABLET";
                objCmd2.ExecuteNonQuery();
                objConn.Close();
                objConn.Dispose();
                trnstatus trn = new trnstatus();
                trn.status = "OK";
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
