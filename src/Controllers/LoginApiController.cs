/*
 * Logs a device user in: it checks that the device is registered and linked to a POS, finds the
 * user's stored password for the property, decrypts it with DES and compares it with the one
 * supplied. On a match it builds a token from the user's admin flag or from two rights rows. An
 * unknown device is recorded with an empty POSID and refused, so it can log in only once a POSID
 * is set for it.
 */
using Microsoft.AspNetCore.Mvc;
using System.Security.Cryptography;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using MobileApi.Model;
using System.Text;
namespace MobileApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class LoginApiController : ControllerBase
    {
        /// <summary>
        /// These eight ASCII bytes serve as both the DES key and the IV in Dcr_Pass and Enc_Pass.
        /// </summary>
        byte[] bytes = ASCIIEncoding.ASCII.GetBytes("CHANGEME");
        [NonAction]
        public string Dcr_Pass(string strPass)
        {
            // The stored value is Base64-decoded, DES-CBC decrypted with the default PKCS7 padding
            // and read back as text; bad Base64 or a padding error throws, and Get does not catch
            // it.
            DESCryptoServiceProvider objDSC = new DESCryptoServiceProvider();
            using (MemoryStream objMemoryStream = new MemoryStream(Convert.FromBase64String(strPass)))
            {
                objDSC.Mode = CipherMode.CBC;
                using (CryptoStream objCryptoStream = new CryptoStream(objMemoryStream, objDSC.CreateDecryptor(bytes, bytes), CryptoStreamMode.Read))
                {
                    using (StreamReader objStreamReader = new StreamReader(objCryptoStream))
                    {
                        return objStreamReader.ReadToEnd();
                    }
                }
            }

        }
        [NonAction]
        public string Enc_Pass(string strPass)
        {
            // Encrypts with the same key and IV and returns the ciphertext as Base64, the form
            // Dcr_Pass reads.
            DESCryptoServiceProvider objDSC = new DESCryptoServiceProvider();
            MemoryStream objMemoryStream = new MemoryStream();
            CryptoStream objCryptoStream = new CryptoStream(objMemoryStream, objDSC.CreateEncryptor(bytes, bytes), CryptoStreamMode.Write);
            objDSC.Mode = CipherMode.CBC;
            using (StreamWriter objStreamWriter = new StreamWriter(objCryptoStream))
            {

                objStreamWriter.Write(strPass);
                objStreamWriter.Flush();
                // FlushFinalBlock writes the last padded block before the buffer is read.
                objCryptoStream.FlushFinalBlock();
                objStreamWriter.Flush();
                // Only Length bytes are encoded, because GetBuffer can return a larger array than
                // the data written.
                return Convert.ToBase64String(objMemoryStream.GetBuffer(), 0, (int)objMemoryStream.Length);
            }
        }
        [HttpGet]
        public loginresult Get(string propertyid, string uid, string pwd, string deviceid)
        {
            loginresult l = new loginresult();
            string pass = "";
            using SqlConnection objConn = new SqlConnection(global.Getconnectionstring());
            objConn.Open();
            string pro = "";
            // Looks up the calling device; a null deviceid is treated as an empty string.
            SqlDataAdapter ada = new SqlDataAdapter("select * from POS_Device_Setup where Deviceid=@deviceid", objConn);
            ada.SelectCommand.Parameters.AddWithValue("@deviceid", deviceid ?? "");
            DataSet ds = new DataSet();
            ada.Fill(ds);
            if (ds != null)
            {
                bool found = false;
                // The device counts as linked when the second column of a matching row is not
                // empty; pro becomes "OK" only then.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    found = true;
                    if (dr[1].ToString() != "") { pro = "OK"; }
                }
                // A device not found is inserted with an empty POSID, so the login ends with
                // "Device Not Found".
                if (found == false)
                {
                    SqlCommand objCmd2 = new SqlCommand();
                    objCmd2.CommandText = "Insert Into POS_Device_Setup(DeviceID,POSID) values(@deviceid,'')";
                    objCmd2.Parameters.AddWithValue("@deviceid", deviceid ?? "");
					objCmd2.Connection = objConn;
                    objCmd2.ExecuteNonQuery();
                }
            }
            else
            {
                SqlCommand objCmd2 = new SqlCommand();
                objCmd2.CommandText = "Insert Into POS_Device_Setup(DeviceID,POSID) values(@deviceid,'')";
                objCmd2.Parameters.AddWithValue("@deviceid", deviceid ?? "");
                objCmd2.Connection = objConn;
                objCmd2.ExecuteNonQuery();
            }
            if (pro == "OK")
            {


                // The password is looked up by user and property; only the first matching row is
                // read.
                SqlCommand objCmd = new SqlCommand("select pwd,userTyp from POS_emp_Mst where userid=@uid and property_id=@propertyid", objConn);
                objCmd.Parameters.AddWithValue("@uid", uid ?? "");
                objCmd.Parameters.AddWithValue("@propertyid", propertyid ?? "");
                SqlDataReader objRd = objCmd.ExecuteReader();
                if (objRd.Read())
                {
                    pass = objRd[0].ToString();
                }
                objRd.Dispose();
                objCmd.Dispose();
                // No matching row and an empty stored password both end as "Incorrect User ID".
                if (pass == "")
                {

                    l.status = "Incorrect User ID";
                    l.token = "";
                }
                else if (Dcr_Pass(pass) == pwd)
                {
                    // Reaching here means the decrypted password equals pwd exactly, letters in
                    // the same case.
                    string usertyp = "";
                    bool chk = false;
                    // This lookup ignores property and requires status 'A'; an inactive user skips
                    // the admin check, keeps chk false and is given rights from POS_USER_Right.
                    objCmd.CommandText = "Select usertyp from POS_emp_mst where userid=@uid and status='A'";
                    objCmd.Parameters.Clear();
                    objCmd.Parameters.AddWithValue("@uid", uid ?? "");
                    objCmd.Connection = objConn;
                    objRd = objCmd.ExecuteReader();
                    if (objRd.Read())
                    {
                        usertyp = objRd["usertyp"].ToString();
                        objRd.Dispose();
                        objCmd.Dispose();
                        objCmd.CommandText = "select AdminRights from POS_user_typ where ID=@usertyp";
                        objCmd.Parameters.Clear();
                        objCmd.Parameters.AddWithValue("@usertyp", usertyp);
                        objCmd.Connection = objConn;
                        objRd = objCmd.ExecuteReader();
                        if (objRd.Read())
                        {
                            // AdminRights must be a value Convert.ToBoolean accepts; DBNull throws
                            // and fails the request.
                            chk = Convert.ToBoolean(objRd["AdminRights"]);
                        }
                        objRd.Dispose();
                        objCmd.Dispose();
                    }
                    objRd.Dispose();
                    objCmd.Dispose();
                    // Each right defaults to "0" when no row exists; when several rows match, the
                    // last one read wins.
                    string AP = "0"; string BG = "0";
                    DataSet ds2 = new DataSet();
                    SqlDataAdapter ada2 = new SqlDataAdapter("select AD from POS_USER_Right where UserId=@uid and MODule='S' and OP='AP'", objConn);
                    ada2.SelectCommand.Parameters.AddWithValue("@uid", uid ?? "");
                    ada2.Fill(ds2);
                    foreach (DataRow dr2 in ds2.Tables[0].Rows)
                    {
                        AP = dr2[0].ToString();
                    }
                    DataSet ds3 = new DataSet();
                    SqlDataAdapter ada3 = new SqlDataAdapter("select AD from POS_USER_Right where UserId=@uid and MODule='S' and OP='BG'", objConn);
                    ada3.SelectCommand.Parameters.AddWithValue("@uid", uid ?? "");
                    ada3.Fill(ds3);
                    foreach (DataRow dr3 in ds3.Tables[0].Rows)
                    {
                        BG = dr3[0].ToString();
                    }
                    l.status = "OK";
                    // Admins always get "False#True"; others get AP#BG, e.g. an AP row whose AD
                    // reads True and no BG row give "True#0".
                    if (chk == true) { l.token = "False#True"; }
                    else { l.token = AP + "#" + BG; }
                    
                }
                else
                {
                    l.status = "Incorrect Password";
                    l.token = "";
                }
            }
            else
            {
                // The token is empty on every failed login; only the status text says why.
                l.status = "Device Not Found";
                l.token = "";
            }
            objConn.Close();            
            return l;
        }
        /// <summary>
        /// The login response: status holds "OK" or the failure reason, and token holds the rights
        /// string on success or an empty string on failure.
        /// </summary>
        public class loginresult
        {
            public string status { get; set; }
            public string token { get; set; }
        }
    }
}
