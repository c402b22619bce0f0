using Microsoft.Extensions.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace MobileApi.Model
{
    public class global
    {
        public  static string sampleConnectionString = "";

        public  readonly IConfiguration _iconfig;

       
       
        public static string Getconnectionstring()
        { return sampleConnectionString; }

        public static DataSet getdataset(string strsql, string table)
        {
            DataSet ds = new DataSet();
            SqlConnection conn = new SqlConnection();
            conn.ConnectionString = sampleConnectionString;
            conn.Open();
            SqlDataAdapter da = new SqlDataAdapter(strsql, conn);
            da.Fill(ds, table);
            conn.Close();
            return ds;
        }

        public static DataSet getdataset(string strsql, string table, params SqlParameter[] parameters)
        {
            DataSet ds = new DataSet();
            SqlConnection conn = new SqlConnection();
            conn.ConnectionString = sampleConnectionString;
            conn.Open();
            SqlDataAdapter da = new SqlDataAdapter(strsql, conn);
            da.SelectCommand.Parameters.AddRange(parameters);
            da.Fill(ds, table);
            conn.Close();
            return ds;
        }

        public static DataTable TaxTrn()
        {
            DataTable dt = new DataTable("Tax");
            dt.Columns.Add("TaxCode", typeof(string));
            dt.Columns.Add("TaxName", typeof(string));
            dt.Columns.Add("Taxable", typeof(double));
            dt.Columns.Add("Tax", typeof(double));
            dt.Columns.Add("Tax_Per", typeof(double));
            dt.Columns.Add("TaxType", typeof(string));
            return dt;
        }
        public static DataTable variantitem()
        {
            DataTable dt = new DataTable("VariantItem");
            dt.Columns.Add("VARIANTID", typeof(int));
            dt.Columns.Add("ITEMID", typeof(int));
            dt.Columns.Add("SN", typeof(int));
            dt.Columns.Add("ITEM_RATE", typeof(double));
            dt.Columns.Add("ORDER_NO", typeof(string));
            return dt;
        }

        public static DataTable Item()
        {
            DataTable dt = new DataTable("Item");
            dt.Columns.Add("ITEMID", typeof(string));
            dt.Columns.Add("ITEM_QTY", typeof(double));
            dt.Columns.Add("ITEM_RATE", typeof(double));
            dt.Columns.Add("DISC", typeof(double));
            dt.Columns.Add("TAXID", typeof(int));
            dt.Columns.Add("Remark", typeof(string));
            dt.Columns.Add("ACT_RATE", typeof(double));
            dt.Columns.Add("ORD_NO", typeof(string));
            dt.Columns.Add("SN", typeof(int));
            dt.Columns.Add("DISCID", typeof(string));
            dt.Columns.Add("BILL_NO", typeof(string));
            dt.Columns.Add("Grp", typeof(int));
            dt.Columns.Add("ITEM_TYP", typeof(string));
            dt.Columns.Add("Extra1", typeof(string));
            dt.Columns.Add("Extra2", typeof(string));
            dt.Columns.Add("Extra3", typeof(string));
            dt.Columns.Add("COMP_TYPE", typeof(string));
            dt.Columns.Add("STS", typeof(string));

            return dt;
        }

       
        public static void ExecuteNon(string strsql)
        {
            DataSet ds = new DataSet();
            SqlConnection conn = new SqlConnection();
            conn.ConnectionString = sampleConnectionString;
            conn.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = strsql;
            cmd.ExecuteNonQuery();
            conn.Close();
        }
    }
}
