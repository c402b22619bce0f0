/*
 * Plain rows of the tax masters: TaxCode names a tax and its type, and TaxStr names a tax
 * structure. Each TaxStrTrn line places a tax code in a structure with its calculation settings,
 * Factor and BASE.
 */
namespace MobileApi.Model
{
    public class TaxCode
    {
        public int id { get; set; }
        public string? taxname { get; set; }
        public string? taxtype { get; set; }
    }

    public class TaxStr
    {
        public int id { get; set; }
        public string? taxstruname { get; set; }
    }

    public class TaxStrTrn
    {
        public int TaxStruId { get; set; }
        public int TaxSrNo { get; set; }
        public int TaxCodeId { get; set; }
        public string? CalcType { get; set; }
        public int Factor { get; set; }
        public string? TaxOn { get; set; }
        public int TaxNo { get; set; }
        public string? CalculatedOn { get; set; }
        public string? TaxOnDisc { get; set; }
        public double BASE { get; set; }
    }
}
