/*
 * Returns the item lines of the open orders on one table on GET api/GetTableOrders. A joined query
 * pairs each item transaction with its item master and its order header. It matches on POS, date,
 * property and order number and keeps orders with sts 'O'. Each line carries the table, cover
 * count, steward, item name, quantity, amount and order number.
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
	public class GetTableOrdersController : ControllerBase
	{
		/// <summary>
		/// Flat response row; every value is a string as the client receives it.
		/// </summary>
		public class tableview
		{
			public string ? tableno { get; set; }
			public string? pax { get; set; }
			public string? stw { get; set; }
            public string ? itemname { get; set; }
            public string ? itemqty { get; set; }
            public string? itemamt { get; set; }
            public string? orderno { get; set; }

        }
		[HttpGet]
		public List<tableview> Get(string pos,string tbl,string propertyid)
		{
			try
			{
				List<tableview> clist = new List<tableview>();
				DataSet ds = global.getdataset("Select S_NO,a.Order_No,a.Itemid,Item_rate,Item_qty,TAXID,Item_Remark,a.Item_DISC,Item_DiscTyp,Item_Typ,Main_Item,b.Item_DISC as disc,GrpID,COMP_TYPE,item_typ,b.Item_Desc,b.Item_Open,a.DT,pax,stw,tbl from POS_ITEM_TRN a,POS_ITEM_MST b,POS_ORDER_TRN c where a.POSID=c.POSID and a.DT=c.dt and a.Property_ID=c.Property_ID and a.Order_No=c.Order_no and a.ITEMID=b.ID and a.POSID=@pos and a.Property_ID=@propertyid  and c.tbl=@tbl and c.sts='O'", "tbl",
					new SqlParameter("@pos", pos ?? ""), new SqlParameter("@propertyid", propertyid ?? ""), new SqlParameter("@tbl", tbl ?? ""));
				foreach (DataRow dr in ds.Tables[0].Rows)
				{
					tableview t = new tableview();

					t.orderno = dr["Order_No"].ToString();
					// Open items take their name from POS_Item_Deviation for the same order line.
					// If no deviation row exists, itemname stays null, and if there are several,
					// the last one wins.
					if (Convert.ToBoolean(dr["Item_Open"]))
					{
						// In "yyyy/MM/dd" the slash is replaced by the current culture's date
						// separator, so the date text depends on the server culture.
						DataSet ds1 = global.getdataset("Select Item_Desc from POS_Item_Deviation where Property_Id=@propertyid and POSID=@pos and Order_No=@orderno and ItemID=@itemid and S_No=@sno and DT=@dt", "tbl",
							new SqlParameter("@propertyid", propertyid ?? ""), new SqlParameter("@pos", pos ?? ""), new SqlParameter("@orderno", dr["Order_No"].ToString()), new SqlParameter("@itemid", dr["ItemID"].ToString()), new SqlParameter("@sno", dr["S_No"].ToString()), new SqlParameter("@dt", Convert.ToDateTime(dr["DT"]).ToString("yyyy/MM/dd")));
						foreach (DataRow dr1 in ds1.Tables[0].Rows)
						{
							t.itemname = dr1["Item_desc"].ToString();
						}
						

					}
					else
					{
						t.itemname = dr["Item_desc"].ToString();
					}
					t.itemqty = dr["Item_Qty"].ToString();
					
					t.pax = dr["pax"].ToString();
					t.stw = dr["stw"].ToString();
					t.tableno = dr["Tbl"].ToString();
					// The amount is quantity times rate, so 2 × 45.5 gives "91.00".
					t.itemamt = (Convert.ToDouble(dr["item_qty"]) * Convert.ToDouble(dr["item_rate"])).ToString("0.00");
					clist.Add(t);


				}
				
				return clist;
			}
			catch (Exception ex)
			{

				// Unlike the other list endpoints, a failure here returns null instead of an empty
				// list.
				return null;
			}
		}
	}
}
