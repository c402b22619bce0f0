/*
 * Returns the happy-hour discount lines that apply today to the POS outlets linked to a device.
 * One query joins the discount master, its item lines and its outlet links, then filters by
 * device, active status, discount type and date range. Each resulting row becomes one HappyHour
 * object.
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
    public class GetHappyHourController : ControllerBase
    {
        [HttpGet]
        public List<HappyHour> Get(string deviceid)
        {
            List<HappyHour> HHrs = new List<HappyHour>();
            // The device id has its single quotes doubled, and a null id becomes an empty string.
            // Dates are compared as yyyy/MM/dd text built from DateTime.Now, so a discount is
            // included on both its first and last day.
            DataSet ds = global.getdataset("select b.ID,b.ITMID,b.Disc_Per,b.Billed_Qty,b.Free_Qty,b.F_Item_Code,b.H_Rate,a.From_Time,a.To_Time from POS_Disc_mst a,POS_Disc_Item b,POS_DISC_POS c where a.I_F=0 and a.ID =b.ID and a.ID=c.ID and c.Disc_Flag='P'  and c.Disc_Act in(Select POSID from POS_Device_Setup where DeviceID='"+ (deviceid ?? "").Replace("'", "''") + "') and a.Status='A' and a.Disc_Type='A' and From_Date<='" + DateTime.Now.ToString("yyyy/MM/dd") +"' and '" + DateTime.Now.ToString("yyyy/MM/dd") + "' <=To_Date", "tvl");
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                HappyHour h1 = new HappyHour();
                // Each value goes through ToString before conversion, so a NULL column becomes ""
                // and Convert throws a FormatException. Nothing in this method catches it, so the
                // request fails.
                h1.ID = Convert.ToInt32(dr["ID"].ToString());
                h1.ItemID = Convert.ToInt32(dr["ITMID"].ToString());
                h1.Disc_Per = Convert.ToDouble(dr["Disc_Per"].ToString());
                h1.Billed_Qty = Convert.ToInt32(dr["Billed_Qty"].ToString());
                h1.Free_Qty = Convert.ToInt32(dr["Free_Qty"].ToString());
                h1.F_Item_Code = Convert.ToInt32(dr["F_Item_Code"].ToString());
                h1.H_rate = Convert.ToDouble(dr["H_Rate"].ToString());
                h1.fromtime = Convert.ToDateTime(dr["From_Time"].ToString());
                h1.totime = Convert.ToDateTime(dr["To_Time"].ToString());
                HHrs.Add(h1);
            }
            return HHrs;
        }

    }
}
