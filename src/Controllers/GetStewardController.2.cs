/*
 * Returns the employees of a property as steward code/name pairs on GET api/GetSteward, taking
 * UserID as code and Name as name. It opens its own connection from the shared connection string,
 * and any exception produces an empty list.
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
	public class GetStewardController : ControllerBase
	{
		[HttpGet]
		public List<steward> Get(int id)
		{
			try
			{
				using SqlConnection conn = new SqlConnection();
				conn.ConnectionString = global.Getconnectionstring();
				conn.Open();
				// The int id is written into the query as quoted text, so 12 filters on
				// Property_ID='12'.
				SqlDataAdapter da = new SqlDataAdapter("select UserID,Name from POS_EMP_MST where Property_ID='"+id.ToString()+"'", conn);
				DataSet ds = new DataSet();
				da.Fill(ds);
				List<steward> clists = new List<steward>();

				foreach (DataRow dr in ds.Tables[0].Rows)
				{
                    steward c = new steward();
					c.code = dr["UserID"].ToString();
					c.name = dr["Name"].ToString();
					
					clists.Add(c);

				}
				conn.Close();
				return clists;


			}
			catch (Exception ex)
			{
				List<steward> clists = new List<steward>();
               
				return clists;


			}
		}
	}
}
