/*
 * One happy-hour offer for ItemID as GetHappyHour returns it: a discount percentage, billed and
 * free quantities, F_Item_Code, H_rate and the fromtime to totime window.
 */
namespace MobileApi.Model
{
    public class HappyHour
    {
        public int ID { get; set; }
        public int ItemID { get; set; }
        public double Disc_Per { get; set; }
        public int Billed_Qty { get; set; }
        public int Free_Qty { get; set; }
        public int F_Item_Code { get; set; }
        public double H_rate { get; set; }
        public DateTime fromtime { get; set; }
        public DateTime totime { get; set; }
    }
}
