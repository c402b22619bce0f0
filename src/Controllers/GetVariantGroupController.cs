/*
 * Returns variant groups read from POS_Variant_Group, each tied to an item, with the group's
 * minimum and maximum item counts.
 */
using Microsoft.AspNetCore.Mvc;
using System.Data;
using MobileApi.Model;
namespace MobileApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class GetVariantGroupController : ControllerBase
    {
        [HttpGet]
        public List<VariantGroup> Get()
        {
            List<VariantGroup> grp = new List<VariantGroup>();
            DataSet ds = global.getdataset("select * from POS_Variant_Group", "tvl");
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Rows whose Item_Code is null or empty are skipped, so groups not linked to an
                // item never reach the client.
                if (dr["Item_Code"].ToString() != "")
                {
                    VariantGroup var = new VariantGroup();
                    var.Grp_Code = Convert.ToInt32(dr["Grp_Code"].ToString());
                    var.Grp_Name = dr["Grp_Name"].ToString();
                    var.Item_Code = Convert.ToInt32(dr["Item_Code"].ToString());
                    var.Max_Item = Convert.ToInt32(dr["Max_Item"].ToString());
                    var.Min_Item = Convert.ToInt32(dr["Min_Item"].ToString());
                    grp.Add(var);
                }
            }
            return grp;
        }
    }
}
