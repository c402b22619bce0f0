using Microsoft.AspNetCore.Mvc;
using System;
using System.Data;
using System.Data.SqlClient;

namespace MobileApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class SaveOrderController : ControllerBase
    {
        [HttpPost]
        public MobileApi.Model.trnstatus Post(MobileApi.Model.OrderGeneration ordstr)
        {
            try
            {
                using SqlConnection con = new SqlConnection();
                con.ConnectionString = MobileApi.Model.global.Getconnectionstring();
                con.Open();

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

                DataTable tmpitem = MobileApi.Model.global.Item();
                DataTable tmpvariant = MobileApi.Model.global.variantitem();

                foreach (var Items in ordstr.item)
                { 
                    DataRow dr1 = tmpitem.NewRow();
                    dr1["ITEMID"] = Items.itemcode;
                    dr1["ITEM_QTY"] = Items.itemqty;
                    dr1["ITEM_RATE"] = Items.itemrate;
                    dr1["ACT_RATE"] = Items.itemrate;
                    if (Items.itemdisc == null)
                    { dr1["DISC"] = 0; }
                    else
                    {dr1["DISC"] = Items.itemdisc; }
                    dr1["TAXID"] = Items.itemtaxstru;
                    dr1["Remark"] = Items.itemremark;
                    dr1["Grp"] = Items.groupcode;
                    dr1["SN"] = Items.SN;
                    dr1["Item_Typ"] = "I";
                    dr1["COMP_TYPE"] = "";
                    dr1["STS"] = "";

                    if (Items.Extra1 != null) { dr1["Extra1"] = Items.Extra1; }
                    tmpitem.Rows.Add(dr1);

                    if (Items.itemgroups != null)
                    {
                        foreach (MobileApi.Model.ItemGroups v in Items.itemgroups)
                        {
                            foreach (MobileApi.Model.Variants v1 in v.variants)
                            {
                                DataRow dr2 = tmpvariant.NewRow();
                                dr2["VARIANTID"] = v1.variantcode;
                                dr2["ITEMID"] = Items.itemcode;
                                dr2["SN"] = Items.SN;
                                dr2["ITEM_RATE"] = v1.rate;
                                dr2["QTY"] = v1.Qty;
                                tmpvariant.Rows.Add(dr2);
                            }
                        }

                    }
                }

                if (ordstr.cvr == null) ordstr.cvr = "0";
                if (ordstr.orderremark == null) ordstr.orderremark = "";
                if (ordstr.guestid == null) ordstr.guestid = "";
                if (ordstr.stw == null) ordstr.stw = "";

                SqlCommand cmd = new SqlCommand("OrdTrn", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@propertyid", SqlDbType.NVarChar).Value = ordstr.propertyid;
                cmd.Parameters.Add("@pos", SqlDbType.NVarChar).Value = ordstr.pos;
                cmd.Parameters.Add("@dt", SqlDbType.DateTime).Value = dt;
                cmd.Parameters.Add("@Remark", SqlDbType.NVarChar).Value = ordstr.orderremark;
                cmd.Parameters.Add("@Steward", SqlDbType.NVarChar).Value = ordstr.stw;
                cmd.Parameters.Add("@tbl", SqlDbType.NVarChar).Value = ordstr.tbl;
                cmd.Parameters.Add("@ROOM", SqlDbType.NVarChar).Value = "";
                cmd.Parameters.Add("@PAX", SqlDbType.Int).Value = ordstr.cvr;
                cmd.Parameters.Add("@GUEST", SqlDbType.NVarChar).Value = ordstr.guestid;
                cmd.Parameters.Add("@SHIFT", SqlDbType.NVarChar).Value = "SHIFT1";
                cmd.Parameters.Add("@COMPGUEST", SqlDbType.NVarChar).Value = ordstr.compguest;
                cmd.Parameters.Add("@uid", SqlDbType.NVarChar).Value = ordstr.uid;
                cmd.Parameters.Add("@printflag", SqlDbType.NVarChar).Value = ordstr.printflag;
                cmd.Parameters.AddWithValue("@tmpitem", tmpitem);
                cmd.Parameters.AddWithValue("@tmpvariant", tmpvariant);
                cmd.Parameters.Add("@IPADD", SqlDbType.NVarChar).Value = "TABLET";
                SqlParameter direct = new SqlParameter("@ORDNN", SqlDbType.NVarChar);
                direct.Size = 100;
                direct.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(direct);

                    cmd.ExecuteNonQuery();

                string[] strORef = direct.Value.ToString().Split('^');
                string refstr = "";
                foreach (string ordno in strORef)
                {
                    if (ordno != "")
                    {
                        refstr = refstr + ordno + ",";
                    }
                }
                if (refstr != "")
                {
                    refstr = refstr.Substring(0, refstr.Length - 1);
                }

                con.Close();
                con.Dispose();

                MobileApi.Model.trnstatus t = new MobileApi.Model.trnstatus();

                t.status = "true";
                t.message = refstr;


                return t;
                    }
            catch(Exception ex)
            {


                MobileApi.Model.trnstatus t = new MobileApi.Model.trnstatus();

                t.status = "false";
                t.message = ex.Message.ToString();

                return t;
            }
        }


        
    }
}
