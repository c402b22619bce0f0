/*
 * Lists every table of a POS with a status on GET api/GetTable. The floor join matches on both
 * floor id and POS, and Floor_Desc stays empty for tables without a matching floor. Each table's
 * status comes from findcolor, which uses the request's open connection. findcolor also reads
 * POS_Config through global.getdataset on every call, and that opens its own separate connection,
 * so the config is re-read once per table.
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
	public class GetTableController : ControllerBase
	{
		/// <summary>
		/// Status is "O" when the table has an order with STS 'O'. When TSO is false and no open
		/// order exists, a bill with sts 'B' gives "B"; otherwise the result is "". So with TSO
		/// true, a billed table without an open order reports "", and in both modes an open order
		/// outranks a bill.
		/// </summary>
		private string findcolor(string tableNo, SqlConnection conn,string propertyid,string pos)
		{
			string status = "";

			Boolean bvieworders = false;
			DataSet ds = global.getdataset("select ViewOrders_Popup,TSO from POS_Config", "tbl");


			// The last config row's TSO decides; NULL leaves bvieworders false.
			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				if (dr["TSO"].ToString() != "")
				{ 
					bvieworders = Convert.ToBoolean(dr["TSO"]);
				}
			}
			// Both branches run the same order query; only the false branch falls back to the bill
			// check.
			if(bvieworders)
            {
				SqlDataAdapter da1 = new SqlDataAdapter("select sts from POS_ORDER_TRN where property_id=@propertyid  and POSID=@pos and" +
				" tbl=@tbl and STS='O'", conn);
				da1.SelectCommand.Parameters.AddWithValue("@propertyid", propertyid ?? "");
				da1.SelectCommand.Parameters.AddWithValue("@pos", pos ?? "");
				da1.SelectCommand.Parameters.AddWithValue("@tbl", tableNo ?? "");
				DataSet ds1 = new DataSet();
				da1.Fill(ds1);
				if (ds1.Tables[0].Rows.Count > 0)
				{
					foreach (DataRow dr in ds1.Tables[0].Rows)
					{
						status = "O";
					}

				}
				

			}
			else
			{
				SqlDataAdapter da1 = new SqlDataAdapter("select sts from POS_ORDER_TRN where property_id=@propertyid  and POSID=@pos and" +
				" tbl=@tbl and STS='O'", conn);
				da1.SelectCommand.Parameters.AddWithValue("@propertyid", propertyid ?? "");
				da1.SelectCommand.Parameters.AddWithValue("@pos", pos ?? "");
				da1.SelectCommand.Parameters.AddWithValue("@tbl", tableNo ?? "");
				DataSet ds1 = new DataSet();
				da1.Fill(ds1);
				if (ds1.Tables[0].Rows.Count > 0)
				{
					foreach (DataRow dr in ds1.Tables[0].Rows)

					{
						status = "O";
					}
				}
				else
				{
					SqlDataAdapter da = new SqlDataAdapter("select sts from POS_BILL_TRN where property_id=@propertyid  and POSid=@pos and  tbl=@tbl  and sts='B'", conn);
					da.SelectCommand.Parameters.AddWithValue("@propertyid", propertyid ?? "");
					da.SelectCommand.Parameters.AddWithValue("@pos", pos ?? "");
					da.SelectCommand.Parameters.AddWithValue("@tbl", tableNo ?? "");
					DataSet dsBill = new DataSet();
					da.Fill(dsBill);
					foreach (DataRow dr in dsBill.Tables[0].Rows)
					{
						status = "B"; ;
					}
				}
				
			}



			return status;
		}
		[HttpGet]
		public List<TableMaster> Get(string propertyid,string poscode)
		{
			try
			{
				using SqlConnection conn = new SqlConnection();
				conn.ConnectionString = global.connectionString;
				conn.Open();
				// Because the floor join also matches POSID, a floor belonging to another POS with
				// the same ID does not supply a section.
				SqlDataAdapter da = new SqlDataAdapter ("select a.POSid,Table_No,STS,STW,b.Floor_Desc from POS_Table_MST a left outer join POS_Floor_Mst b on" +
					" a.Floor=b.ID and a.POSID=b.posid where  a.Property_id=@propertyid and a.POSID=@poscode order  by Ttop,Table_no ",conn);
				da.SelectCommand.Parameters.AddWithValue("@propertyid", propertyid ?? "");
				da.SelectCommand.Parameters.AddWithValue("@poscode", poscode ?? "");
				DataSet ds= new DataSet();
				da.Fill(ds);
				List<TableMaster> clists= new List<TableMaster>();
			
				foreach (DataRow dr in ds.Tables[0].Rows)
				{
					TableMaster c = new TableMaster();
					c.pos = dr["POSid"].ToString();
					c.table= dr["Table_No"].ToString();
					c.status= findcolor(dr["Table_No"].ToString(),conn,propertyid,dr["POSid"].ToString());
					c.stw = dr["STW"].ToString();
					c.section= dr["Floor_Desc"].ToString();

					clists.Add(c);

				}
				conn.Close();
				return clists;


			}
			catch(Exception ex)
			{
				// Any exception, including one from findcolor, discards partial results and
				// returns an empty list.
				List<TableMaster> clists = new List<TableMaster>();
				return clists;


			}
		}
	}
}
