/*
 * Serves GET api/GetConfig by reading TSO from POS_Config into a Config; ViewOrderPopUp is not set
 * here and stays false.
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
	public class GetConfigController : ControllerBase
	{
		[HttpGet]
		public Config Get()
		{
			Config c = new Config();
			DataSet ds = global.getdataset("select TSO from POS_Config", "tbl");


			// Each row overwrites TSO, so the last row decides; a NULL column reads as an empty
			// string and gives false.
			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				if (dr[0].ToString() != "")
				{
					c.TSO = Convert.ToBoolean(dr[0]);
				}
				else
				{
					c.TSO = false;
				}

			
			}
			return c;
		}
	}
}
