// Stand-in for the bill printer device, which these machines lack:
// each printed bill is written as a text file into the folder named by the setting BillPrinterFolder.
namespace MobileApi.Model
{
    public static class BillPrinter
    {
        public static string Folder = "bills";

        public static void Print(string name, string text)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, name + ".txt"), text);
        }
    }
}
