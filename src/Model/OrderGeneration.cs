/*
 * Data shapes for orders and bills. An order header holds table, covers, steward, guest and
 * printing details with a list of items, and each item can carry groups of variants with their own
 * rate and quantity. Item rates and amounts are doubles, while quantities, discounts and bill
 * totals are kept as strings.
 */
namespace MobileApi.Model
{
    /// <summary>
    /// Status and message pair for reporting the outcome of an operation.
    /// </summary>
    public  class trnstatus
    {
        public string? status { get; set; }
        public string? message { get; set; }
    }
        public class OrderGeneration
    {
        public int propertyid { get; set; }
        public string? pos { get; set; }
        public string? tbl { get; set; }
        public string? cvr { get; set; }
        public string? stw { get; set; }
        public string? guestid { get; set; }
        public string? guestname { get; set; }
        public string? orderremark { get; set; }
        public string? orderno { get; set; }
        public List<OrderItem>? item { get; set; }
        public string? uid { get; set; }
        public string? date { get; set; }
        public string? printflag { get; set; }
        public string? compguest { get; set; }
        public string? cardNo { get; set; }
    }

    /// <summary>
    /// Adds bill totals, all as strings, to every order field.
    /// </summary>
    public class BillGeneration : OrderGeneration
    {
        public string? SubTotal { get; set; }
        public string? Discount { get; set; }
        public string? Taxes { get; set; }
        public string? Total { get; set; }
    }

    /// <summary>
    /// SN numbers the item line; itemrate and itemamount are doubles, unlike itemqty and itemdisc,
    /// which are text that needs parsing.
    /// </summary>
    public class OrderItem
    {
        public int SN { get; set; }
        public string? itemcode { get; set; }   
        public string? itemname { get; set; }
        public string? itemqty { get; set; }
        public double itemrate { get; set; }
        public string? itemtaxstru { get; set; }
        public string? itemremark { get; set; }
        public double itemamount { get; set; }
        public string ? orderno { get; set; }
        public string? disccode { get; set; }
        public string? groupcode { get; set;}
        public string? itemdisc { get; set; }
        public string? Extra1 { get; set; }
        public string? Extra2 { get; set; }
        public string? itemtype { get; set; }
        public string? comptype { get; set; }
        public string? sts { get; set; }
        public List<ItemGroups>? itemgroups { get; set; }
    }

    /// <summary>
    /// A named group of variants chosen for one order item.
    /// </summary>
    public class ItemGroups
    {
        public string? groupcode { get; set; }
        public string? groupname { get; set; }
        public  List<Variants>? variants { get; set; }
    }

    public class Variants
    {
        public string? variantcode { get; set; }
        public string? variantname { get; set; }
        public string? rate { get; set; }
        public string? Qty { get; set; }
    }

    /// <summary>
    /// Groups order numbers, as plain strings, under one cover count, steward and guest; cvr is an
    /// int here but a string in OrderGeneration.
    /// </summary>
    public class Orders
    {
        public int cvr { get; set; }
        public string? stw { get; set; }
        public string? guestid { get; set; }
        public string? guestname { get; set; }
        public List<string>? order { get; set; }
    }
}
