/*
 * Reads POS_Config and returns its TSO and view-orders popup flags as a Config object on GET
 * api/GetConfig.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using MobileApi.Model;
using System;
using System.Data;
using System.Linq;


namespace MobileApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class GetConfigController : ControllerBase
    {
        [HttpGet]
        public Config Get()
        {
            Config conf = new Config();

            DataSet ds1 = global.getdataset("select TSO,ViewOrders_Popup,Stw_Man,Cvr_Man from POS_Config", "tbl");
            // If POS_Config has several rows, each row overwrites the flags, so the last row
            // returned decides. With no rows, the Config keeps its default values.
            foreach (DataRow dr1 in ds1.Tables[0].Rows)
            {
                // A DBNull column turns into an empty string, and Convert.ToBoolean would throw on
                // DBNull, so blanks are mapped to false instead.
                if (dr1[0].ToString() != "")
                {
                    conf.TSO = Convert.ToBoolean(dr1[0]);
                }
                else
                {
                    conf.TSO = false;
                }
                if (dr1[1].ToString() != "")
                {
                    conf.ViewOrderPopUp = Convert.ToBoolean(dr1[1]);
                }
                else
                {
                    conf.ViewOrderPopUp = false;
                }
            }
            return conf;
        }
    }
}
