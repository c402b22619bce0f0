/*
 * Returns every Description from POS_Online_MST rows flagged 'CM' as a list of comptype objects
 * for GET api/CompTypeApi. The method opens its own connection from the shared static connection
 * string, fills a DataSet and copies each row into a new object.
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
	public class comptype
	{ public string? description { get; set;}
	}

	[Route("api/[controller]")]
	[ApiController]
	public class CompTypeApiController : ControllerBase
	{
		[HttpGet]
		public List<comptype> Get(int id)
		{
			try
			{
				using SqlConnection conn = new SqlConnection();
				conn.ConnectionString = global.Getconnectionstring();
				conn.Open();
				SqlDataAdapter da = new SqlDataAdapter("select Description from POS_Online_MST where Flag='CM'", conn);
				DataSet ds = new DataSet();
				da.Fill(ds);
				List<comptype> clists = new List<comptype>();

				foreach (DataRow dr in ds.Tables[0].Rows)
				{
					comptype c = new comptype();
					// A NULL Description becomes an empty string, because DBNull.ToString returns
					// "".
					c.description = dr["Description"].ToString();

					clists.Add(c);

				}
				conn.Close();
				return clists;


			}
			catch (Exception ex)
			{
				// Any failure, including an unset connection string, yields an empty list instead
				// of an error status.
				List<comptype> clists = new List<comptype>();

				return clists;


			}
		}
	}
}
