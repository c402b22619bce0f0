/*
 * Lists the distinct items on open orders (sts 'O') for one table at one POS outlet and property,
 * as id and description pairs. Any failure returns null instead of a list.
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
    public class GetItemOrdersController : ControllerBase
    {
        [HttpGet]
        public List<OrdersItems> Get(string pos, string tbl, string propertyid)
        {
            try
            {
                List<OrdersItems> oi = new List<OrdersItems>();
                // All three inputs have single quotes doubled, and nulls become "". distinct
                // collapses an item ordered several times into a single entry.
                DataSet ds = global.getdataset("Select distinct b.ID,b.Item_Desc from POS_ITEM_TRN a,POS_ITEM_MST b,POS_ORDER_TRN c where a.POSID=c.POSID and a.DT=c.dt and a.Property_ID=c.Property_ID and a.Order_No=c.Order_no and a.ITEMID=b.ID and a.POSID='" + (pos ?? "").Replace("'", "''") + "' and a.Property_ID='" + (propertyid ?? "").Replace("'", "''") + "'  and c.tbl='" + (tbl ?? "").Replace("'", "''") + "' and c.sts='O'", "tbl");
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    OrdersItems o = new OrdersItems();
                    o.ID = Convert.ToInt32(dr["ID"].ToString());
                    o.Name = dr["Item_desc"].ToString();
                    oi.Add(o);
                }
                return oi;
            }
            catch (Exception ex)
            {
                // The caller receives a null body rather than an error status.
                return null;
            }
        }
        /// <summary>
        /// Each returned entry holds the item master id and its description.
        /// </summary>
        public class OrdersItems
        {
            public int ID { get; set; }
            public string Name { get; set; }
        }
    }
} 
