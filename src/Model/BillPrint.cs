/*
 * Builds the text of one bill and hands it to BillPrinter.Print under the name pos_billNo. The
 * bill is found by POS, bill number and calendar day. It reads the header with the company name,
 * then the items in Order_No and S_No order, summing each line's amount and percentage discount.
 * Each item's amount and discount go to global.CalculateTax along with the table from
 * global.TaxTrn, whose Tax column is then listed and added to the total. A missing bill gives a
 * message string, not an exception.
 */
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace MobileApi.Model
{
    public class BillPrint
    {
        public string PrintBill(DateTime date, string pos, string billNo, bool original)
        {
            // A local function, so each query gets its own new parameter objects, because a
            // SqlParameter already in one command's collection can't be added to another. A null
            // pos is sent as an empty string, and date.Date drops the time of day.
            SqlParameter[] prms() => new[] { new SqlParameter("@pos", pos ?? ""), new SqlParameter("@billno", billNo), new SqlParameter("@dt", date.Date) };
            DataSet hd = global.getdataset("select a.Bill_No,a.DT,a.TBL,a.STW,a.PAX,b.Comp_Name from POS_BILL_TRN a left outer join POS_Comp b on a.Property_ID=b.Property_ID where a.POSID=@pos and a.Bill_No=@billno and a.DT=@dt", "tbl", prms());
            if (hd.Tables[0].Rows.Count == 0)
            {
                // Nothing is printed in this case; the caller only gets this text back.
                return "Bill " + billNo + " Not Found";
            }
            DataRow h = hd.Tables[0].Rows[0];
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(h["Comp_Name"].ToString());
            sb.AppendLine(original ? "BILL" : "DUPLICATE BILL");
            sb.AppendLine("Bill No: " + billNo + "  Date: " + date.ToString("dd/MM/yyyy"));
            sb.AppendLine("Table: " + h["TBL"].ToString() + "  Steward: " + h["STW"].ToString() + "  Pax: " + h["PAX"].ToString());
            double gross = 0, disc = 0;
            DataTable taxes = global.TaxTrn();
            DataSet it = global.getdataset("select b.Item_Desc,a.Item_Qty,a.Item_Rate,a.Item_Disc,a.TAXID from POS_ITEM_TRN a,POS_ITEM_MST b where a.ITEMID=b.ID and a.POSID=@pos and a.Bill_No=@billno and a.DT=@dt order by a.Order_No,a.S_No", "tbl", prms());
            foreach (DataRow dr in it.Tables[0].Rows)
            {
                // For example, quantity 2 at rate 100 gives 200, and an Item_Disc of 10 makes the
                // discount 20. The printed line shows the amount before discount.
                double amount = Convert.ToDouble(dr["Item_Qty"]) * Convert.ToDouble(dr["Item_Rate"]);
                double discount = amount * Convert.ToDouble(dr["Item_Disc"]) / 100;
                gross += amount;
                disc += discount;
                global.CalculateTax(dr["TAXID"].ToString(), amount.ToString(), discount.ToString(), taxes);
                sb.AppendLine(dr["Item_Desc"].ToString() + "  " + dr["Item_Qty"].ToString() + " x " + Convert.ToDouble(dr["Item_Rate"]).ToString("0.00") + "  " + amount.ToString("0.00"));
            }
            double taxtot = 0;
            sb.AppendLine("Sub Total: " + gross.ToString("0.00"));
            sb.AppendLine("Discount: " + disc.ToString("0.00"));
            foreach (DataRow tr in taxes.Rows)
            {
                taxtot += Convert.ToDouble(tr["Tax"]);
                sb.AppendLine(tr["TaxName"].ToString() + " " + tr["Tax_Per"].ToString() + "%: " + Convert.ToDouble(tr["Tax"]).ToString("0.00"));
            }
            // Gross less discount plus taxes: 200 of gross, no discount and 36.00 of tax give
            // 236.00, which global.GetRoundOff then rounds.
            sb.AppendLine("Total: " + global.GetRoundOff(gross - disc + taxtot).ToString("0.00"));
            BillPrinter.Print(pos + "_" + billNo, sb.ToString());
            return "Bill " + billNo + " Printed";
        }
    }
}
