/*
 * Turns a tablet order into a saved order bill. It reads the business date from POS_config, builds
 * item and variant rows for table-valued parameters from the posted items, and adds one
 * zero-amount tax row for each active tax code. It then passes all of this, with fixed defaults,
 * to the OrderBillSaveNew stored procedure. The procedure's first result set is read as
 * caret-separated bill numbers, and each non-empty one is sent to BillPrint.PrintBill. One
 * connection opened at the start serves every query, and any exception is returned as a trnstatus
 * with status "false" and the exception message.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.AspNetCore.Mvc;
namespace MobileApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class OrderBillController : ControllerBase
    {
        /// <summary>
        /// On success it returns status "true" with the message from the last PrintBill call, or ""
        /// when no bill number came back. Failures also return a trnstatus, with status "false", so
        /// the caller gets a normal response body in both cases.
        /// </summary>
        [HttpPost]
        public MobileApi.Model.trnstatus Post(MobileApi.Model.OrderGeneration ordstr)
        {

            try
            {
                string mssg = "";

                using SqlConnection cn = new SqlConnection();
                cn.ConnectionString = MobileApi.Model.global.Getconnectionstring();
                cn.Open();
                // The server clock is only the fallback for when POS_config has no row. Otherwise
                // the first row's sys_date becomes the business date, which is used both for the
                // save and for printing.
                DateTime sysdate = DateTime.Now;
                SqlCommand scmd = new SqlCommand();
                scmd.CommandText = "Select sys_date from POS_config";
                scmd.Connection = cn;
                SqlDataReader dr = scmd.ExecuteReader();
                if (dr.Read())
                {
                    sysdate = Convert.ToDateTime(dr[0]);
                }
                // The reader is disposed here so the connection is free for the stored procedure
                // call that reuses scmd further down.
                dr.Dispose();
                scmd.Dispose();

                // These start as empty tables. Their column layouts must match the
                // POS_TMP_ITEM_Type and POS_TMP_SUBITEM_Type table types they are bound to below.
                DataTable itm = MobileApi.Model.global.Item();
                DataTable veritm = MobileApi.Model.global.variantitem();

                // Each posted item adds exactly one item row. ACT_RATE gets the same posted rate
                // as ITEM_RATE.
                foreach (MobileApi.Model.OrderItem ord in ordstr.item)
                {
                    DataRow dr1 = itm.NewRow();
                    dr1["ITEMID"] = ord.itemcode;
                    dr1["ITEM_QTY"] = ord.itemqty;
                    dr1["ITEM_RATE"] = ord.itemrate;
                    dr1["ACT_RATE"] = ord.itemrate;
                    // A null discount is stored as 0 rather than left empty.
                    if (ord.itemdisc == null)
                    {
                        dr1["DISC"] = 0;
                    }
                    else
                    {
                        dr1["DISC"] = ord.itemdisc;
                    }

                    dr1["TAXID"] = ord.itemtaxstru;
                    dr1["Remark"] = ord.itemremark;
                    dr1["Grp"] = ord.groupcode;
                    dr1["SN"] = ord.SN;
                    // Every item row from this endpoint gets item type "I", with an empty
                    // COMP_TYPE and STS.
                    dr1["Item_Typ"] = "I";
                    dr1["COMP_TYPE"] = "";
                    dr1["STS"] = "";
                    // When the client sends no Extra1, the column keeps its default.
                    if (ord.Extra1 != null)
                    {
                        dr1["Extra1"] = ord.Extra1;

                    }
                    itm.Rows.Add(dr1);
                    // Each variant in each item group becomes one sub-item row with quantity 1. It
                    // is linked to its parent through ITEMID and SN, so an item with SN 3 and two
                    // variants adds two rows that both carry SN 3.
                    if (ord.itemgroups != null)
                    {
                        foreach (MobileApi.Model.ItemGroups it in ord.itemgroups)
                        {
                            foreach (MobileApi.Model.Variants v in it.variants)
                            {
                                DataRow drow1 = veritm.NewRow();
                                drow1["VARIANTID"] = v.variantcode;
                                drow1["ITEMID"] = ord.itemcode;
                                drow1["SN"] = ord.SN;
                                drow1["ITEM_RATE"] = v.rate;
                                drow1["QTY"] = 1;
                                veritm.Rows.Add(drow1);


                            }

                        }
                    }
                }
                // This gives the procedure a zeroed row for every tax code whose Status is 'A',
                // with TaxCode taken from the tax master's ID.
                DataTable ttax = MobileApi.Model.global.TaxTrn();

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
                // The settlement table is passed to the procedure empty; no rows are added to it
                // here.
                DataTable sett = MobileApi.Model.global.Settlement();
                // Null optional fields are replaced with defaults before binding. cvr becomes "0"
                // and is bound to the Int @PAX parameter.
                if (ordstr.cvr == null)
                {
                    ordstr.cvr = "0";
                }
                if (ordstr.orderremark == null)
                {
                    ordstr.orderremark = "";
                }
                if (ordstr.guestid == null)
                {
                    ordstr.guestid = "";
                }
                if(ordstr.stw == null)
                {
                    ordstr.stw = "";
                }
                // scmd is reconfigured as the stored procedure call. Fields a mobile order does
                // not carry get fixed values: an empty room, shift "SHIFT1", no coupon, print flag
                // "N", zero charges and IPADD "TABLET".
                scmd.CommandText = "OrderBillSaveNew";
                scmd.CommandType = CommandType.StoredProcedure;
                scmd.Connection = cn;
                scmd.Parameters.Add("@Propertyid", SqlDbType.Int).Value = ordstr.propertyid;
                scmd.Parameters.Add("@pos", SqlDbType.Int).Value = ordstr.pos;
                scmd.Parameters.Add("@dt", SqlDbType.DateTime).Value = sysdate;
                scmd.Parameters.Add("@Remark", SqlDbType.NVarChar).Value = ordstr.orderremark;
                scmd.Parameters.Add("@Steward", SqlDbType.NVarChar).Value = ordstr.stw;
                scmd.Parameters.Add("@tbl", SqlDbType.NVarChar).Value = ordstr.tbl;
                scmd.Parameters.Add("@ROOM", SqlDbType.NVarChar).Value = "";
                scmd.Parameters.Add("@PAX", SqlDbType.Int).Value = ordstr.cvr;
                scmd.Parameters.Add("@GUEST", SqlDbType.NVarChar).Value = ordstr.guestid;
                scmd.Parameters.Add("@SHIFT", SqlDbType.NVarChar).Value = "SHIFT1";
                scmd.Parameters.Add("@COMPGUEST", SqlDbType.NVarChar).Value = "";
                scmd.Parameters.Add("@C_NO", SqlDbType.NVarChar).Value = ordstr.cardNo;
                scmd.Parameters.Add("@uid", SqlDbType.NVarChar).Value = ordstr.uid;
                scmd.Parameters.Add("@couponType", SqlDbType.NVarChar).Value = "";
                scmd.Parameters.Add("@couponno", SqlDbType.Int).Value = 0;
                scmd.Parameters.Add("@ORDERN", SqlDbType.NVarChar).Value = "";
                // For each table-valued parameter, TypeName names the database table type whose
                // columns the bound DataTable has to match.
                SqlParameter prm1 = new SqlParameter("@tmpitem", SqlDbType.Structured);
                prm1.TypeName = "POS_TMP_ITEM_Type";
                prm1.Value = itm;
                scmd.Parameters.Add(prm1);
                SqlParameter prm2 = new SqlParameter("@tmpVariant", SqlDbType.Structured);
                prm2.TypeName = "POS_TMP_SUBITEM_Type";
                prm2.Value = veritm;
                scmd.Parameters.Add(prm2);
                scmd.Parameters.Add("@printflag", SqlDbType.NVarChar).Value = "N";
                scmd.Parameters.Add("@KOTRemark", SqlDbType.NVarChar).Value = "";
                scmd.Parameters.Add("@GFlag", SqlDbType.NVarChar).Value = "N";
                SqlParameter prm3 = new SqlParameter("@tmptax", SqlDbType.Structured);
                prm3.TypeName = "POS_TMP_TAX_TYPE";
                prm3.Value = ttax;
                scmd.Parameters.Add(prm3);
                SqlParameter prm4 = new SqlParameter("@tmpsett", SqlDbType.Structured);
                prm4.TypeName = "POS_TMP_SETT_TYPE";
                prm4.Value = sett;
                scmd.Parameters.Add(prm4);
                scmd.Parameters.AddWithValue("@packingcharge", 0);
                scmd.Parameters.AddWithValue("@deliverycharge", 0);
                scmd.Parameters.Add("@IPADD", SqlDbType.NVarChar).Value = "TABLET";
                scmd.Parameters.Add("@redeempoint", SqlDbType.Float).Value = 0;
                // Only the first result set is loaded, and its second column is read below as the
                // bill numbers.
                SqlDataReader rdr = scmd.ExecuteReader();
                DataSet ds1 = new DataSet();
                ds1.Tables.Add("OrderBills");
                ds1.Tables[0].Load(rdr);

                rdr.Dispose();
                scmd.Dispose();

                // A row's second column can hold several bill numbers joined by '^'. For example,
                // "B1^B2^" splits into "B1", "B2" and "", and the empty piece is skipped.
                foreach (DataRow dr4 in ds1.Tables[0].Rows)
                {
                    string bno = dr4[1].ToString();
                    string[] bills = bno.Split('^');
                    foreach (string b in bills)
                    {
                        if (b != "")
                        {
                            MobileApi.Model.BillPrint bp = new MobileApi.Model.BillPrint();
                            // mssg is overwritten on every print, so only the last bill's print
                            // message reaches the response.
                            mssg = bp.PrintBill(sysdate, ordstr.pos, b,true);
                        }
                    }
                }
               
                cn.Close();
                cn.Dispose();
                return new MobileApi.Model.trnstatus { status = "true", message = mssg };
            }
            catch (Exception ex)
            {
                return new MobileApi.Model.trnstatus { status = "false", message = ex.Message };
            }
        }
    }
}
