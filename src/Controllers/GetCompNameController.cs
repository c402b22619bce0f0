/*
 * Looks up a company name for a property on GET api/GetCompName. The property id is passed as a
 * SQL parameter, with null sent as an empty string, and the result is a single plain string.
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
	public class GetCompNameController : ControllerBase
	{
		[HttpGet]
		public string Get(string propertyid)
		{
			try
			{string compname = "";

				using SqlConnection conn = new SqlConnection();
				conn.ConnectionString = global.Getconnectionstring();
				conn.Open();
				SqlDataAdapter da = new SqlDataAdapter("select comp_Name from POS_Comp where property_ID=@propertyid", conn);
				da.SelectCommand.Parameters.AddWithValue("@propertyid", propertyid ?? "");
				DataSet ds = new DataSet();
				da.Fill(ds);
			

				// If several rows match, the last one wins; no match leaves the empty string.
				foreach (DataRow dr in ds.Tables[0].Rows)
				{
					compname = dr[0].ToString();
					
				}
				conn.Close();
				return compname;


			}
			catch (Exception ex)
			{
				// The exception message itself is returned as the name, so an error and a real
				// name arrive as the same type.
				return ex.Message;


			}
		}
	}
}
