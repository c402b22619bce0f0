/*
 * Plain rows for item variants: each Variant carries its name, Rate and flags within group
 * Grp_Code, and each VariantGroup gives a group its name, Item_Code, Min_Item and Max_Item.
 */
namespace MobileApi.Model
{
    public class Variant
    {
        public int Grp_Code { get; set; }
        public int Variant_Code { get; set; }
        public string? Variant_Name { get; set; }
        public bool Qty { get; set; }
        public bool Is_Defa { get; set; }
        public double Rate { get; set; }
    }

    public class VariantGroup
    {
        public int Grp_Code { get; set; }
        public string? Grp_Name { get; set; }
        public int Item_Code { get; set; }
        public int Max_Item { get; set; }
        public int Min_Item { get; set; }
    }
}
