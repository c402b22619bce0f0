/*
 * Response shapes for tables and stewards; the table controllers set status to "O", "B" or an
 * empty string.
 */
namespace MobileApi.Model
{
    public class steward
    {
        public string? code { get; set; }
        public string? name { get; set; }
    }

    public class TableMaster
    {  public string? pos { get; set; }
        public string? table { get; set; }
        public string? status { get; set; }

        public string? stw { get; set; }
        public string? section { get; set; }

    }
}
