/*
 * Lists the sellable items for a property and device on GET api/GetItem. One joined query links
 * the item, rate, category and group tables. It keeps active items whose rate row is active and
 * whose POSID is both set up for the device and a POS of type 0 at that property. Each row is
 * copied into an ItemMaster with colours, order keys and a formatted rate.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.VisualBasic;
using MobileApi.Model;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Data.SqlClient;

namespace MobileApi.Controllers
{
	[Route("api/[controller]")]
	[ApiController]
	public class GetItemController : ControllerBase
	{
		[HttpGet]

		public  List<ItemMaster> Get(int propertyid,string deviceid)
		{
			List<ItemMaster> clist = new List<ItemMaster>();
			// propertyid is written into the query as the text of an int, so 5 becomes '5';
			// deviceid goes in as a parameter, with null becoming an empty string.
			DataSet ds = global.getdataset("select a.ID,Item_desc,cat_desc,grp_desc,item_uom,item_open,is_decimal,Veg_NonVeg,a.BACKCOLOR,a.FORECOLOR,c.BACKCOLOR as catbak,c.FORECOLOR as catfor,d.BACKCOLOR as grpbak,d.FORECOLOR as grpfor,b.status,b.item_rate,d.ID as Group_Code,b.taxid,a.Position as itemord,c.Position as catord,d.ord as groupord,b.POSID from POS_item_mst a,POS_item_rate b,POS_CAT_MST c,POS_GROUP_MST d where a.ID =b.ID and a.CATID =c.ID and c.Grpid =d.ID and b.Property_ID='" + propertyid.ToString() + "'  and a.status=1 and b.POSID in(Select POSID from POS_Device_Setup where DeviceID=@deviceid) and b.status=1 and b.POSID in(select ID from POS_POS_MST where Property_ID='" + propertyid.ToString() + "' and POS_TYP=0)", "tvl", new SqlParameter("@deviceid", deviceid ?? ""));
			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				ItemMaster item = new ItemMaster();
				// DataRow column lookup ignores case, which is why names such as veg_nonveg,
				// backcolor and TAXID match the query's columns.
				item.pos=dr["POSID"].ToString();
				item.itemcode = dr["ID"].ToString();
				item.itemname = dr["Item_desc"].ToString();
				item.group = dr["grp_desc"].ToString();
				item.category = dr["cat_desc"].ToString();
				item.uom = dr["item_uom"].ToString();
				item.decimalqty = dr["is_decimal"].ToString();
				item.openitem = dr["item_open"].ToString();
				item.vegnonveg = dr["veg_nonveg"].ToString();
				item.backcolor = dr["backcolor"].ToString();
				item.forcolor = dr["FORECOLOR"].ToString();
				item.catbakcolor = dr["catbak"].ToString();
				item.catforcolor = dr["catfor"].ToString();
				item.grpbakcolor = dr["grpbak"].ToString();
				item.grpforcolor= dr["grpfor"].ToString();
				item.status = dr["status"].ToString();
				item.groupcode = dr["Group_Code"].ToString();
				item.taxstru = dr["TAXID"].ToString();
				item.itemrate = Convert.ToDouble( dr["item_rate"]).ToString("0.00");
				// Empty (NULL) position columns become 0, so clients can sort items, categories
				// and groups numerically.
				if (dr["itemord"].ToString() == "")
					item.itmord = 0;
				else
					item.itmord = Convert.ToInt32(dr["itemord"].ToString());
                if (dr["catord"].ToString() == "")
                    item.catord = 0;
                else
                    item.catord = Convert.ToInt32(dr["catord"].ToString());
                if (dr["groupord"].ToString() == "")
                    item.grpord = 0;
                else
                    item.grpord = Convert.ToInt32(dr["groupord"].ToString());
                clist.Add(item);
			}
			return clist;
        }
	}
}
