/*
 * Returns every row of POS_TaxCode as TaxCode objects carrying id, name and type.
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
    public class GetTaxCodeController : ControllerBase
    {
        [HttpGet]
        public List<TaxCode> Get()
        {
            List<TaxCode> tc = new List<TaxCode>();
            DataSet ds = global.getdataset("select * from POS_TaxCode ", "tvl");
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                TaxCode t = new TaxCode();
                // A NULL ID makes Convert.ToInt32 throw. Nothing in this method catches it, so the
                // request fails.
                t.id =Convert.ToInt32(dr["ID"]);
                t.taxname = dr["TaxName"].ToString();
                t.taxtype = dr["TaxType"].ToString();
                tc.Add(t);
            }
            return tc;
        }
    }
}
