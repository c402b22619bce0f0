/*
 * Holds a POS point's code, description and type, all as nullable strings.
 */
namespace MobileApi.Model
{
    public class PosMaster
    {
        public string ? poscode { get; set; }   
        public string ? posdesc { get; set;}    

        public string? postype { get; set;}
    }
}
