/*
 * Builds the item catalogue for one property and device. One query joins items, their rates,
 * categories and groups, and keeps active items priced at the device's outlets within that
 * property. For each row a second query sums the inclusive tax factors of the item's tax
 * structure, so the returned rate can exclude tax. Blank sort positions become 0.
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
    public class GetItemController : ControllerBase
    {
        [HttpGet]
        public List<ItemMaster> Get(int propertyid,string deviceid)
        {
            List<ItemMaster> items = new List<ItemMaster>();
            // propertyid is an int, so its text needs no quote escaping. deviceid has single
            // quotes doubled, and null becomes "". An item priced at several matching POS outlets
            // yields one ItemMaster per outlet.
            DataSet ds = global.getdataset("select a.ID,Item_desc,cat_desc,grp_desc,item_uom,item_open,is_decimal,Veg_NonVeg,a.BACKCOLOR,a.FORECOLOR,c.BACKCOLOR as catbak,c.FORECOLOR as catfor,d.BACKCOLOR as grpbak,d.FORECOLOR as grpfor,b.status,b.item_rate,d.ID as Group_Code,b.taxid,a.Position as itemord,c.Position as catord,d.ord as groupord,b.POSID from POS_item_mst a,POS_item_rate b,POS_CAT_MST c,POS_GROUP_MST d where a.ID =b.ID and a.CATID =c.ID and c.Grpid =d.ID and b.Property_ID='" + propertyid.ToString() + "'  and a.status=1 and b.POSID in(Select POSID from POS_Device_Setup where DeviceID='"+ (deviceid ?? "").Replace("'", "''") + "') and b.status=1 and b.POSID in(select ID from POS_POS_MST where Property_ID='" + propertyid.ToString() +"' )", "tvl");
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                ItemMaster im = new ItemMaster();
                im.pos = dr["POSID"].ToString();
                im.itemcode = dr["ID"].ToString();
                im.itemname = dr["Item_desc"].ToString();
                im.group = dr["grp_desc"].ToString();
                im.category = dr["cat_desc"].ToString();
                im.uom = dr["item_uom"].ToString();
                im.decimalqty = dr["is_decimal"].ToString();
                im.openitem = dr["item_open"].ToString();
                im.vegnonveg = dr["veg_nonveg"].ToString();
                im.backcolor = dr["backcolor"].ToString();
                im.forcolor = dr["FORECOLOR"].ToString();
                im.catbakcolor = dr["catbak"].ToString();
                im.catforcolor = dr["catfor"].ToString();
                im.grpbakcolor = dr["grpbak"].ToString();
                im.grpforcolor = dr["grpfor"].ToString();
                im.status = dr["status"].ToString();
                im.groupcode = dr["Group_Code"].ToString();
                // The tax structure id is kept as text and reused below to look up its inclusive
                // tax components.
                im.taxstru = dr["TAXID"].ToString();

                double taxfac = 0;
                bool taxinclusive = false;
                // Only calcType 'I' components are read, and their Factor values are summed as
                // percentages. This lookup runs once per item row.
                DataSet dd = global.getdataset("Select * from POS_TaxStruTrn where taxstruID='" + dr["TAXID"].ToString() + "' and calcType='I'", "tbl");
                foreach (DataRow drr in dd.Tables[0].Rows)
                {
                    taxfac += Convert.ToDouble(drr["Factor"]);
                    taxinclusive = true;
                }
                // taxinclusive becomes true only when at least one 'I' component exists. An item
                // with no inclusive tax keeps its stored rate unchanged.
                if (taxinclusive)
                {
                    // The stored rate includes tax, so the tax is divided back out. For example, a
                    // rate of 118 with factors 12 and 6 gives 118*100/118 = 100.00, formatted to
                    // two decimals.
                    im.itemrate = (Convert.ToDouble(dr["item_rate"]) * 100 / (100 + taxfac)).ToString("0.00");
                }
                else
                {
                    im.itemrate = Convert.ToDouble(dr["item_rate"]).ToString("0.00");
                }
                // Empty position text, from a NULL column, maps to 0. Any other value must parse
                // as an integer, or the request fails.
                if (dr["itemord"].ToString()=="")
                {
                    im.itmord = 0;
                }
                else
                {
                    im.itmord = Convert.ToInt32(dr["itemord"].ToString());
                }
                if (dr["catord"].ToString() == "")
                {
                    im.catord = 0;
                }
                else
                {
                    im.catord = Convert.ToInt32(dr["catord"].ToString());
                }
                if (dr["groupord"].ToString() == "")
                {
                    im.grpord = 0;
                }
                else
                {
                    im.grpord = Convert.ToInt32(dr["groupord"].ToString());
                }
                items.Add(im);
            }
            return items;
        }
}
}
