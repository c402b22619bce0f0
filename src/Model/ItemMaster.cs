/*
 * Item row returned by GetItemController. Text fields are copied from the item, rate, category and
 * group tables, itemrate is formatted to two decimals, and the three integer order keys are 0 when
 * the database column is empty.
 */
namespace MobileApi.Model
{
    public class ItemMaster
    {
        public string ? pos {  get; set; }
        public string? itemcode { get; set; }
        public string? itemname { get; set; }
        public string? group { get; set; }
        public string? category { get; set; }
        public string? taxstru { get; set; }
        public string? decimalqty { get; set; }
        public string? uom { get; set; }
        public string? vegnonveg { get; set; }
        public string? openitem { get; set; }
        /// <summary>
        /// GetItemController does not fill this field, so it is null in that response.
        /// </summary>
        public string? aboutitem { get; set; }

        public string? itemrate { get; set; }
        public string? backcolor { get; set; }
        public string? forcolor { get; set; }
        public string? catbakcolor { get; set; }
        public string? catforcolor { get; set; }
        public string? grpbakcolor { get; set; }
        public string? grpforcolor { get; set; }
        public string? status { get; set; }
        public string? groupcode { get; set; }

        public int grpord { get; set; }
        public int catord { get; set; }
        public int itmord { get; set; }
    }
}
