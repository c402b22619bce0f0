/*
 * Finds or creates a guest by phone number and returns the guest ID as a string. If POS_Guest
 * already has rows with that phone, the ID of the last row read is kept and that guest's name is
 * replaced. Otherwise a new guest with flag "D" and status "A" is inserted, and Scope_Identity
 * supplies the new ID. On any error the exception message is returned in place of an ID, so the
 * caller receives a string either way.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using MobileApi.Model;
using Microsoft.AspNetCore.Mvc;
using MobileApi;

namespace MobileApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class SaveGuestController : ControllerBase
    {
        [HttpPost]
        public string Post(MobileApi.Model.Guest gueststr)
        {
            try
            {
                string guestno = "";

                using SqlConnection cn = new SqlConnection();
                cn.ConnectionString = MobileApi.Model.global.Getconnectionstring();
                cn.Open();

                SqlDataAdapter da = new SqlDataAdapter("select * from POS_Guest where Phone=@phone", cn);
                // A null phone is searched as "", which matches stored empty phones.
                da.SelectCommand.Parameters.AddWithValue("@phone", gueststr.Phone ?? "");
                DataSet ds = new DataSet();
                da.Fill(ds);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // If several rows share the phone, only the last ID read is kept, and only
                    // that row's name is updated.
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        guestno = dr["ID"].ToString();
                    }

                    SqlCommand scmd = new SqlCommand();
                    scmd.Connection = cn;
                    scmd.CommandText = "Update  POS_Guest set GuestName=@guestname where ID=@id";
                    scmd.Parameters.AddWithValue("@guestname", gueststr.Name);
                    scmd.Parameters.AddWithValue("@id", guestno);
                    scmd.ExecuteNonQuery();

                    scmd.Dispose();
                }
                else
                {
                    SqlCommand scmd = new SqlCommand();
                    scmd.Connection = cn;
                    // The insert and Scope_Identity run in one batch, so the value read back is
                    // the identity this insert generated.
                    scmd.CommandText = "INSERT INTO POS_Guest (PropertyID,GuestName, Phone,Flag,Status) VALUES (@propertyid,@Name, @Phone,@flag,@status);Select Scope_Identity();";
                    scmd.Parameters.AddWithValue("@propertyid", gueststr.PropertyId);
                    scmd.Parameters.AddWithValue("@Name", gueststr.Name);
                    scmd.Parameters.AddWithValue("@Phone", gueststr.Phone);
                    scmd.Parameters.AddWithValue("@flag", "D");
                    scmd.Parameters.AddWithValue("@status", "A");
                    SqlDataReader dr = scmd.ExecuteReader();
                    // If no value is read, guestno stays "" and that is what gets returned.
                    if (dr.Read())
                    {
                        guestno = dr[0].ToString();
                    }
                    dr.Dispose();
                    scmd.Dispose();
                }
                cn.Close();

                return guestno;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
