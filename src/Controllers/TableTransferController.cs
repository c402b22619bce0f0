/*
 * Moves orders from one table to another by calling the TTS stored procedure with the source and
 * destination tables, the POS and user, and the business date from POS_config. Requests missing
 * either table name are rejected with 400 before any database work. Database failures return 500
 * with the exception message, and success returns 200 with a fixed message.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Data;
using System.Data.SqlClient;
using MobileApi.Model;

namespace MobileApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class TableTransferController : ControllerBase
    {
        [HttpPost]
        public IActionResult TransferTableData([FromBody] TableTransferRequest request)
        {
            if (request == null || string.IsNullOrEmpty(request.SourceTable) || string.IsNullOrEmpty(request.DestinationTable))
            {
                return BadRequest("Invalid request data.");
            }

            try
            {
                using SqlConnection con = new SqlConnection();
                con.ConnectionString = MobileApi.Model.global.Getconnectionstring();
                con.Open();

                // The server clock is only a fallback. It is overwritten by sys_date whenever
                // POS_config returns a row.
                DateTime dt = System.DateTime.Now;

                SqlCommand cmd1 = new SqlCommand();
                cmd1.CommandText = "Select sys_date from POS_config";
                cmd1.Connection = con;
                SqlDataReader dr = cmd1.ExecuteReader();
                if (dr.Read())
                {
                    dt = Convert.ToDateTime(dr[0]);
                }
                dr.Dispose();
                cmd1.Dispose();

                SqlCommand cmd = new SqlCommand("TTS", con);

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@tbl", SqlDbType.NVarChar).Value = request.DestinationTable;
                cmd.Parameters.Add("@IPADD", SqlDbType.NVarChar).Value = "TABLET";
                // An empty order number is sent as "ALL", which asks for every order on the source
                // table. Otherwise only the named order is moved.
                if (request.OrderNumber == "")
                {
                    cmd.Parameters.Add("@ord", SqlDbType.NVarChar).Value = "ALL";
                }
                else
                {
                    cmd.Parameters.Add("@ord", SqlDbType.NVarChar).Value = request.OrderNumber;
                }
                
                // Only the date part of the business date is sent, formatted as year/month/day.
                cmd.Parameters.Add("@dt", SqlDbType.DateTime).Value = dt.ToString("yyyy/MM/dd");
                cmd.Parameters.Add("@POS", SqlDbType.NVarChar).Value = request.posid;
                cmd.Parameters.Add("@uid", SqlDbType.NVarChar).Value = request.userid;
                cmd.Parameters.Add("@FromTbl", SqlDbType.NVarChar).Value = request.SourceTable;
                // The destination POS is set to the request's own POS, so a transfer made here
                // stays within that POS.
                cmd.Parameters.Add("@ToPOS", SqlDbType.NVarChar).Value = request.posid;
                cmd.Parameters.Add("@PropertyID", SqlDbType.NVarChar).Value = request.PropertyID;
                cmd.ExecuteNonQuery();

                con.Close();
                con.Dispose();

                return Ok(new { Message = "Table data transferred successfully." });
            }
            catch (Exception ex)
            {
                // The exception message is passed back to the caller in Details alongside the
                // fixed error text.
                return StatusCode(500, new { Message = "An error occurred while transferring table data.", Details = ex.Message });
            }
        }

        
    }
}
