/*
 * Shared static helpers for database access and in-memory tables. connectionString must be
 * assigned at startup before any helper runs, and each getdataset or ExecuteNon call opens, uses
 * and disposes its own SqlConnection. The DataTable factories return empty tables with fixed
 * columns. CalculateTax returns a packed text of per-tax amounts and can also add them into a Tax
 * table.
 */
using Microsoft.Extensions.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace MobileApi.Model
{
    public class global
    {
        /// <summary>
        /// Static and mutable, so one value serves the whole process; Program sets it from the
        /// "conn" connection string.
        /// </summary>
        public  static string connectionString = "";

        public  readonly IConfiguration _iconfig;

       
       
        public static string Getconnectionstring()
        { return connectionString; }

        /// <summary>
        /// Runs a query without parameters and returns a DataSet holding one table with the given
        /// name; the connection is disposed on exit even if Fill throws.
        /// </summary>
        public static DataSet getdataset(string strsql, string table)
        {
            DataSet ds = new DataSet();
            using SqlConnection conn = new SqlConnection();
            conn.ConnectionString = connectionString;
            conn.Open();
            SqlDataAdapter da = new SqlDataAdapter(strsql, conn);
            da.Fill(ds, table);
            conn.Close();
            return ds;
        }

        /// <summary>
        /// Works like the other overload but attaches the parameters to the select command; callers
        /// build new SqlParameter objects for each call, since a parameter already held by another
        /// command's collection is rejected.
        /// </summary>
        public static DataSet getdataset(string strsql, string table, params SqlParameter[] parameters)
        {
            DataSet ds = new DataSet();
            using SqlConnection conn = new SqlConnection();
            conn.ConnectionString = connectionString;
            conn.Open();
            SqlDataAdapter da = new SqlDataAdapter(strsql, conn);
            da.SelectCommand.Parameters.AddRange(parameters);
            da.Fill(ds, table);
            conn.Close();
            return ds;
        }

        /// <summary>
        /// Empty schema for totals per tax code; CalculateTax fills TaxCode, TaxName, Taxable, Tax
        /// and Tax_Per.
        /// </summary>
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
        /// <summary>
        /// Empty schema for variant lines with integer ids, a serial number, a rate, an order
        /// number and a quantity.
        /// </summary>
        public static DataTable variantitem()
        {
            DataTable dt = new DataTable("VariantItem");
            dt.Columns.Add("VARIANTID", typeof(int));
            dt.Columns.Add("ITEMID", typeof(int));
            dt.Columns.Add("SN", typeof(int));
            dt.Columns.Add("ITEM_RATE", typeof(double));
            dt.Columns.Add("ORDER_NO", typeof(string));
            dt.Columns.Add("QTY", typeof(double));
            return dt;
        }

        /// <summary>
        /// Empty schema for settlement lines with a code, name, amount and card number.
        /// </summary>
        public static DataTable Settlement()
        {
            DataTable dt = new DataTable("Settlement");
            dt.Columns.Add("SettCode", typeof(string));
            dt.Columns.Add("SettName", typeof(string));
            dt.Columns.Add("Amount", typeof(double));
            dt.Columns.Add("CardNo", typeof(string));
            return dt;
        }

        public static string CalculateTax(string taxid, string amount, string discount, DataTable? taxtrn)
        {
            double taxable = Convert.ToDouble(amount) - Convert.ToDouble(discount);
            string result = "";
            DataSet ds = getdataset("select a.TaxCodeId,b.TaxName,a.Factor from POS_TaxStruTrn a,POS_TaxCode b where a.TaxCodeId=b.ID and a.TaxStruId=@taxid order by a.TaxSrNo", "tbl", new SqlParameter("@taxid", taxid ?? ""));
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                double factor = Convert.ToDouble(dr["Factor"]);
                double tax = Math.Round(taxable * factor / 100, 2);
                // Records are separated by the character with code 2 and fields by code 1, in the
                // order tax code id, tax, tax name, taxable, factor.
                if (result != "") { result += Convert.ToChar(2); }
                result += dr["TaxCodeId"].ToString() + Convert.ToChar(1) + tax.ToString() + Convert.ToChar(1) + dr["TaxName"].ToString() + Convert.ToChar(1) + taxable.ToString() + Convert.ToChar(1) + factor.ToString();
                if (taxtrn != null)
                {
                    // Rows are keyed by TaxCode text, and a new code gets a fresh row starting at
                    // zero. Taxable and tax are then added, so repeated calls sum per code while
                    // Tax_Per keeps the latest factor.
                    DataRow[] rows = taxtrn.Select("TaxCode='" + dr["TaxCodeId"].ToString() + "'");
                    DataRow row = rows.Length > 0 ? rows[0] : taxtrn.NewRow();
                    if (rows.Length == 0)
                    {
                        row["TaxCode"] = dr["TaxCodeId"].ToString();
                        row["TaxName"] = dr["TaxName"].ToString();
                        row["Taxable"] = 0;
                        row["Tax"] = 0;
                        taxtrn.Rows.Add(row);
                    }
                    row["Taxable"] = Convert.ToDouble(row["Taxable"]) + taxable;
                    row["Tax"] = Convert.ToDouble(row["Tax"]) + tax;
                    row["Tax_Per"] = factor;
                }
            }
            return result;
        }

        /// <summary>
        /// Rounds to a whole number with halves going away from zero, so 10.5 gives 11, -2.5 gives
        /// -3 and 12.49 gives 12.
        /// </summary>
        public static double GetRoundOff(double amount)
        {
            return Math.Round(amount, 0, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Empty schema for item lines keyed by ITEMID, with quantity, rates, discount, tax id,
        /// order and bill numbers, and status columns.
        /// </summary>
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

       
        /// <summary>
        /// Executes the given text as one non-query command on its own connection; the affected row
        /// count is discarded and the SQL runs exactly as passed.
        /// </summary>
        public static void ExecuteNon(string strsql)
        {
            using SqlConnection conn = new SqlConnection();
            conn.ConnectionString = connectionString;
            conn.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = strsql;
            cmd.ExecuteNonQuery();
            conn.Close();
        }
    }
}
