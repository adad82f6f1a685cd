/*
 * Reads a license request text from a folder and turns a license expiry date into an expired flag
 * and a warning text. IsLicenseExpired calls CheckExpirationDateForWarning for dates not yet
 * passed. The caller therefore gets either the expired text, a countdown when under 30 days
 * remain, or an empty message.
 */
using System;
using System.IO;

namespace HL7MSG
{
    public class EvaluationFunctions
    {
        public static string ReadDSRSVCLicenseRequest(string pathToFolder)
        {
            // Any read failure, such as a missing file or folder, leaves this empty string as the
            // result.
            string readResult = "";

            string filename = pathToFolder + "\\dsrsvc_license_request.txt";

            StreamReader sr = null;
            try
            {
                sr = new StreamReader(filename);
                readResult = sr.ReadToEnd();
            }
            catch (Exception)
            {
                //do nothing
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }

            return readResult;

        }

        public static string CheckExpirationDateForWarning(double RemainedDays)
        {
            string EvalMessage = "";
            int NoticePeriod = 30;

            // Text is produced only when under 30 days remain; 30 or more returns an empty string.
            // Example: 12.7 floors to 12, giving "in 12 days", and 0.4 floors to 0, giving the
            // today text.
            if (RemainedDays < NoticePeriod)
            {
                double floor = Math.Floor(RemainedDays);

                if (floor == 0)
                {
                    EvalMessage = "Your license will expire today";
                }
                else
                {
                    EvalMessage = "Your license will expire in " + (floor).ToString() + " days";
                }
            }

            return EvalMessage;
        }

        public static bool IsLicenseExpired(DateTime ExprDate, ref string EvalMessage)
        {

            // A MinValue or default date counts as no expiry: false is returned and EvalMessage is
            // left as passed in.
            if (ExprDate > DateTime.MinValue)
            {
                if (ExprDate != default(DateTime))
                {
                    double span = ((TimeSpan)(ExprDate - DateTime.Now)).TotalDays;

                    if ((ExprDate - DateTime.Now).TotalDays < 0)
                    {
                        EvalMessage = "Your license has expired!";
                        return true;
                    }
                    else
                    {
                        //Server start state case
                        EvalMessage = CheckExpirationDateForWarning(span);
                    }
                }
            }

            return false;
        }
    }
}
