/*
 * Lists every line of every open order on a table at a POS outlet and property. Each line gives
 * order number, item name, quantity, amount, covers, steward, table and order time. Open items
 * take their name from POS_Item_Deviation. Any failure returns null.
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
    public class GetTableOrdersController : ControllerBase
    {
        [HttpGet]
        public List<tableview> Get(string pos, string tbl, string propertyid)
        {
            try
            {
                List<tableview> lt = new List<tableview>();
                // Inputs have single quotes doubled, and nulls become "". One row comes back per
                // item line, so the order header fields repeat on each row.
                DataSet ds = global.getdataset("Select S_NO,a.Order_No,a.Itemid,Item_rate,Item_qty,TAXID,Item_Remark,a.Item_DISC,Item_DiscTyp,Item_Typ,Main_Item,b.Item_DISC as disc,GrpID,COMP_TYPE,item_typ,b.Item_Desc,b.Item_Open,a.DT,pax,stw,tbl,c.Time from POS_ITEM_TRN a,POS_ITEM_MST b,POS_ORDER_TRN c where a.POSID=c.POSID and a.DT=c.dt and a.Property_ID=c.Property_ID and a.Order_No=c.Order_no and a.ITEMID=b.ID and a.POSID='" + (pos ?? "").Replace("'", "''") + "' and a.Property_ID='" + (propertyid ?? "").Replace("'", "''") + "'  and c.tbl='" + (tbl ?? "").Replace("'", "''") + "' and c.sts='O'", "tbl");
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    tableview tv = new tableview();
                    tv.orderno = dr["Order_No"].ToString();
                    // Item_Open must convert to a boolean; a DBNull throws, and the whole call
                    // then returns null.
                    if (Convert.ToBoolean(dr["Item_Open"]) == true)
                    {
                        // The deviation row is matched on the line's order, item, serial number
                        // and date in yyyy/MM/dd form. With several rows the last one wins; with
                        // none, itemname stays null.
                        DataSet ds2 = global.getdataset("Select Item_Desc from POS_Item_Deviation where Property_Id='" + (propertyid ?? "").Replace("'", "''") + "' and POSID='" + (pos ?? "").Replace("'", "''") + "' and Order_No='" + dr["Order_No"].ToString().Replace("'", "''") + "' and ItemID='" + dr["ItemID"].ToString() + "' and S_No='" + dr["S_No"].ToString() + "' and DT='" + Convert.ToDateTime(dr["DT"]).ToString("yyyy/MM/dd") + "'", "tbl");
                        foreach (DataRow dr2 in ds2.Tables[0].Rows)
                        {
                            tv.itemname = dr2["Item_desc"].ToString();
                        }
                    }
                    else
                    {
                        tv.itemname = dr["Item_desc"].ToString();
                    }
                    tv.itemqty = dr["Item_Qty"].ToString();
                    tv.pax = dr["pax"].ToString();
                    tv.stw = dr["stw"].ToString();
                    tv.tableno = dr["Tbl"].ToString();
                    // Only the hour and minute of the order time are sent, in 24-hour form.
                    tv.time = Convert.ToDateTime(dr["Time"]).ToString("HH:mm");
                    // The amount is quantity times rate to two decimals; for example, 3 × 45.5
                    // gives "136.50".
                    tv.itemamt = (Convert.ToDouble(dr["item_qty"]) * Convert.ToDouble(dr["item_rate"])).ToString("0.00");
                    lt.Add(tv);
                }
                return lt;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Response shape; every field is preformatted text.
        /// </summary>
        public class tableview
        {
            public string tableno { get; set; }
            public string pax { get; set; }
            public string stw { get; set; }
            public string itemname { get; set; }
            public string itemqty { get; set; }
            public string itemamt { get; set; }
            public string orderno { get; set; }
            public string time { get; set; }
        }
    }
}
