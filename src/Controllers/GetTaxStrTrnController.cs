/*
 * Returns every row of POS_TAXSTRUTRN, the tax structure components, unfiltered and mapped field
 * by field to TaxStrTrn objects.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using MobileApi.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace MobileApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class GetTaxStrTrnController : ControllerBase
    {
        [HttpGet]
        public List<TaxStrTrn> Get()
        {
            List<TaxStrTrn> tc = new List<TaxStrTrn>();
            DataSet ds = global.getdataset("select * from POS_TAXSTRUTRN ", "tvl");
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                TaxStrTrn t = new TaxStrTrn();
                t.TaxStruId =Convert.ToInt32(dr["TaxStruId"]);
                t.TaxSrNo = Convert.ToInt32(dr["TaxSrNo"]);
                t.TaxCodeId = Convert.ToInt32(dr["TaxCodeId"]);
                t.CalcType = dr["CalcType"].ToString();
                // Factor is converted to int, so if the column holds a fractional number such as
                // 2.5, Convert.ToInt32 rounds it to the nearest even integer, 2.
                t.Factor = Convert.ToInt32(dr["Factor"]);
                t.TaxOn = dr["TaxOn"].ToString();
                t.TaxNo = Convert.ToInt32(dr["TaxNo"]);
                t.CalculatedOn= dr["CalculatedOn"].ToString();
                t.TaxOnDisc = dr["TaxOnDisc"].ToString();
                t.BASE = Convert.ToDouble(dr["BASE"].ToString());
                tc.Add(t);
            }
            return tc;
        }
    }
}
