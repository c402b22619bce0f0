/*
 * Request bodies bound from JSON: a guest's phone, name and property for SaveGuest, and a move
 * from SourceTable to DestinationTable with order, POS, user and property.
 */
namespace MobileApi.Model
{
    public class Guest
    {
        public string? Phone { get; set; }
        public string? Name { get; set; }
        public string? PropertyId { get; set; }
    }

    public class TableTransferRequest
    {
        public string? SourceTable { get; set; }
        public string? DestinationTable { get; set; }
        public string? OrderNumber { get; set; }
        public string? posid { get; set; }
        public string? userid { get; set; }
        public string? PropertyID { get; set; }
    }
}
