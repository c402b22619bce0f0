/*
 * Serves the tax structure list: a GET reads all of POS_TaxStru through global.getdataset and
 * returns each row's ID and TaxStruName as a TaxStr.
 */
using Microsoft.AspNetCore.Mvc;
using System.Data;
using MobileApi.Model;
namespace MobileApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class GetTaxStruController : ControllerBase
    {
        [HttpGet]
        public List<TaxStr> Get()
        {
             List<TaxStr> taxstr = new List<TaxStr>();
            DataSet ds = global.getdataset("select * from POS_TaxStru ", "tvl");
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                TaxStr str = new TaxStr();
                // Convert.ToInt32 throws on a DBNull ID, which fails the whole request.
                str.id = Convert.ToInt32(dr["ID"]);
                str.taxstruname = dr["TaxStruName"].ToString();
                taxstr.Add(str);
            }
            return taxstr;
        }
    }
}
