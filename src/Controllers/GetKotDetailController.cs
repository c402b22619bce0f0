/*
 * Builds a bill view for one open order (KOT) on a table. It loads every item line, resolves names
 * for open items and asks global.CalculateTax for each line's taxes, while accumulating gross,
 * discount and tax totals. The net total is gross minus discount plus tax, passed through
 * global.GetRoundOff. Any exception returns an empty BillGeneration.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using MobileApi.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace MobileApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class GetKotDetailController : ControllerBase
    {
        [HttpGet]
        public BillGeneration Get(string propertyid,string poscode,string tbl,string KotNo)
        {
            try
            {
                // These are running totals over all item lines; the two "qty" variables hold money
                // amounts, not quantities.
                double disctotqty = 0;
                double grosstotqty = 0;
                double taxtot = 0;
                double nettotal = 0;
                BillGeneration bg = new BillGeneration();
                List<OrderItem> oi = new List<OrderItem>();
                // A non-numeric propertyid throws here and lands in the catch, which returns an
                // empty bill.
                bg.propertyid = Convert.ToInt32(propertyid);
                bg.pos = poscode;
                bg.tbl = tbl;
                // poscode, KotNo and tbl have single quotes doubled. propertyid is embedded as
                // given, since it has already passed Convert.ToInt32 above.
                DataSet ds = global.getdataset("Select S_NO,a.Order_No,a.Itemid,Item_rate,Item_qty,TAXID,Item_Remark,a.Item_DISC,Item_DiscTyp,Item_Typ,Main_Item,b.Item_DISC as disc,GrpID,a.COMP_TYPE,item_typ,b.Item_Desc,b.Item_Open,a.DT,pax,stw,tbl,a.STS from POS_ITEM_TRN a,POS_ITEM_MST b,POS_ORDER_TRN c where a.POSID=c.POSID and a.DT=c.dt and a.Property_ID=c.Property_ID and a.Order_No=c.Order_no and a.ITEMID=b.ID and a.POSID='" + (poscode ?? "").Replace("'", "''") + "' and a.Order_No='" + (KotNo ?? "").Replace("'", "''") + "' and a.Property_ID='" + propertyid + "'  and c.tbl='" + (tbl ?? "").Replace("'", "''") + "' and c.sts='O'", "tbl");
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Steward and cover count are header values, so each line overwrites them and
                    // the last line's values remain.
                    bg.stw = dr["Stw"].ToString();
                    bg.cvr = dr["pax"].ToString();
                    OrderItem o = new OrderItem();
                    o.SN = Convert.ToInt32(dr["S_NO"]);
                    o.orderno = dr["Order_No"].ToString();
                    o.itemcode = dr["Itemid"].ToString();
                    o.itemrate = Convert.ToDouble(dr["Item_rate"]);
                    o.itemqty = dr["Item_qty"].ToString();
                    o.itemtaxstru = dr["TAXID"].ToString();
                    o.itemremark = dr["Item_Remark"].ToString();
                    o.itemdisc = dr["Item_DISC"].ToString();
                    o.disccode = dr["Item_DiscTyp"].ToString();
                    o.groupcode = dr["GrpID"].ToString();
                    o.itemtype = dr["item_typ"].ToString();
                    // The line amount is rate times quantity; for example, 120 × 2 = 240.
                    o.itemamount = Convert.ToDouble(dr["Item_rate"]) * Convert.ToDouble(dr["Item_qty"].ToString());
                    // Open items take a custom name from POS_Item_Deviation, matched on the line's
                    // order, item, serial number and date. If no deviation row exists, itemname
                    // stays unset.
                    if (Convert.ToBoolean(dr["Item_Open"]) == true)
                    {
                        DataSet ds2 = global.getdataset("Select Item_Desc from POS_Item_Deviation where Property_Id='" + propertyid + "' and POSID='" + (poscode ?? "").Replace("'", "''") + "' and Order_No='" + dr["Order_No"].ToString().Replace("'", "''") + "' and ItemID='" + dr["ItemID"].ToString() + "' and S_No='" + dr["S_No"].ToString() + "' and DT='" + Convert.ToDateTime(dr["DT"]).ToString("yyyy/MM/dd") + "'", "tbl");
                        foreach (DataRow dr2 in ds2.Tables[0].Rows)
                        {
                            o.itemname = dr2["Item_desc"].ToString();
                            o.Extra1 = dr2["Item_desc"].ToString();
                        }
                    }
                    else
                    {
                        o.itemname = dr["Item_desc"].ToString();
                    }
                    o.Extra2 = dr["Main_Item"].ToString();
                    o.comptype = dr["COMP_TYPE"].ToString();
                    o.sts = dr["STS"].ToString();

                    // Passes the tax structure, the line gross (qty × rate) and the line discount
                    // (gross × Item_DISC / 100). For example, qty 2, rate 100 and discount 10 pass
                    // "200" and "20".
                    String s = global.CalculateTax(dr["TAXID"].ToString(), (Convert.ToDouble(dr["Item_qty"]) * Convert.ToDouble(dr["Item_rate"])).ToString(), (Convert.ToDouble(dr["Item_qty"]) * Convert.ToDouble(dr["Item_rate"]) * Convert.ToDouble(dr["Item_DISC"]) / 100).ToString(), null);

                    // The tax result is split on char 2 into entries, and each entry is split on
                    // char 1 into parts. The second part of each entry is added to the tax total.
                    string[] taxstr = s.Split(Convert.ToChar(2));
                    for (int i = 0; i <= taxstr.Length - 1; i++)
                    {
                        string[] sr = taxstr[i].Split(Convert.ToChar(1));
                        // An entry with no char-1 separator splits into a single part and
                        // contributes nothing.
                        if (sr.Length != 1)
                        {
                            if (sr[0] != null && sr[1] != null)
                            {
                                taxtot += Convert.ToDouble(sr[1]);

                            }
                        }
                    }
                    grosstotqty += Convert.ToDouble(dr["Item_qty"]) * Convert.ToDouble(dr["Item_rate"]);
                    disctotqty += (Convert.ToDouble(dr["Item_qty"]) * Convert.ToDouble(dr["Item_rate"])) * Convert.ToDouble(dr["Item_DISC"]) / 100;

                    oi.Add(o);
                }
                bg.item = oi;
                // Net total is gross − discount + tax; for example, 200 − 20 + 9 = 189 before
                // rounding. All four figures are formatted to two decimals.
                nettotal = global.GetRoundOff((grosstotqty - disctotqty) + taxtot);
                bg.SubTotal = grosstotqty.ToString("0.00");
                bg.Discount = disctotqty.ToString("0.00");
                bg.Taxes = taxtot.ToString("0.00");
                bg.Total = nettotal.ToString("0.00");
                return bg;
            }
            catch (Exception ex){
                // A failure anywhere returns a bill with no items or totals rather than an error
                // status.
                return new BillGeneration();
            }
        }  
}
}
