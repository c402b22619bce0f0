/*
 * Client settings read from POS_Config; both flags default to false.
 */
namespace MobileApi.Model
{
    public class Config
    {
        public bool TSO { get; set; }
        public bool ViewOrderPopUp { get; set; }
    }
}
