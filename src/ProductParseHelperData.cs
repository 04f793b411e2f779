/*
 * Resolves product attribute text (manufacturer, game developer, game format and category) to
 * database ids by calling procedures on the "avalon" connection. Each name lookup decodes, trims
 * and truncates its input, then runs one scalar command. Failures become sentinel results and are
 * logged to the console, so the lookup methods don't throw. LookupCategoryId sends each category
 * string through the private ExecuteCommand helper, which picks the command type from the text's
 * prefix.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix
{
    public class ProductParseHelperData
    {
        /// <summary>
        /// Read at construction; a missing "avalon" entry makes ConnectionStrings return null, so
        /// construction throws a NullReferenceException.
        /// </summary>
        private readonly string dbConnectionStringAvalon = ConfigurationManager.ConnectionStrings["avalon"].ConnectionString;

        public ProductParseHelperData()
        {
        }
        /// <summary>
        /// Returns the procedure's id. A failing command, or one returning null or a non-integer,
        /// gives -1. An earlier failure, such as opening the connection, gives 0.
        /// </summary>
        public int LookupManufacturerId(string manufacturerName, bool autoInsertIfNotFound)
        {
            int result = 0;
            try
            {
                // The name is URL-decoded and then HTML-decoded, so "A%20%26amp%3B%20B" becomes "A
                // &amp; B" and then "A & B".
                manufacturerName = HttpUtility.UrlDecode(manufacturerName)?.Trim();
                manufacturerName = HttpUtility.HtmlDecode(manufacturerName)?.Trim();

                SqlConnection cn = new SqlConnection(dbConnectionStringAvalon);
                SqlCommand cmd = new SqlCommand();

                // Names longer than 1000 characters are cut to their first 999, so a
                // 1200-character name is sent as 999 characters.
                if (manufacturerName?.Length > 1000)
                {
                    manufacturerName = manufacturerName.Substring(0, 999);
                }

                try
                {
                    cn.Open();

                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Connection = cn;
                    cmd.CommandTimeout = 10;
                    cmd.CommandText = "Weldemex_dev.dbo.spProductAutoAddMfgLookup";
                    cmd.Parameters.AddWithValue("@mfgname", manufacturerName);
                    cmd.Parameters.AddWithValue("@autoInsertIfNotfound", autoInsertIfNotFound);

                    try
                    {
                        result = int.Parse(cmd.ExecuteScalar().ToString());
                    }
                    catch
                    {
                        result = -1;
                    }

                }


                finally
                {
                    cn.Close();
                }
            }
            catch (Exception e)
            {
                // Only setup or connection failures get here, since command failures were already
                // turned into -1, so result stays 0.
                Console.WriteLine($"Error 3312. An error occured while trying to lookup manufacturerID {manufacturerName}. Error = {e}");
            }


            return result;



        }

        /// <summary>
        /// Follows the LookupManufacturerId pattern with the developer procedure, but the name is
        /// only URL-decoded, so HTML entities such as &amp;amp; are sent unchanged.
        /// </summary>
        public int LookupGameDeveloperId(string developerName, bool autoInsertIfNotFound)
        {
            int result = 0;

            try
            {
                developerName = HttpUtility.UrlDecode(developerName)?.Trim();

                SqlConnection cn = new SqlConnection(dbConnectionStringAvalon);
                SqlCommand cmd = new SqlCommand();

                if (developerName?.Length > 1000)
                {
                    developerName = developerName.Substring(0, 999);
                }

                try
                {
                    cn.Open();

                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Connection = cn;
                    cmd.CommandTimeout = 10;
                    cmd.CommandText = "Weldemex_dev.dbo.spProductAutoAddDeveloperLookup";
                    cmd.Parameters.AddWithValue("@developerName", developerName);
                    cmd.Parameters.AddWithValue("@autoInsertIfNotfound", autoInsertIfNotFound);

                    try
                    {
                        result = int.Parse(cmd.ExecuteScalar().ToString());
                    }
                    catch
                    {
                        result = -1;
                    }

                }


                finally
                {
                    cn.Close();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"Error 3782: An error occurred while trying to lookup GameDeveloperId {developerName}. Error = {e}");
            }


            return result;

        }

        /// <summary>
        /// Same as LookupGameDeveloperId for format names: URL-decoded only, trimmed, cut to 999
        /// characters when over 1000, -1 on command failure and 0 on connection failure.
        /// </summary>
        public int LookupGameFormatId(string gameFormatName, bool autoInsertIfNotFound)
        {
            int result = 0;

            try
            {
                gameFormatName = HttpUtility.UrlDecode(gameFormatName)?.Trim();

                SqlConnection cn = new SqlConnection(dbConnectionStringAvalon);
                SqlCommand cmd = new SqlCommand();

                if (gameFormatName?.Length > 1000)
                {
                    gameFormatName = gameFormatName.Substring(0, 999);
                }

                try
                {
                    cn.Open();

                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Connection = cn;
                    cmd.CommandTimeout = 10;
                    cmd.CommandText = "Weldemex_dev.dbo.spProductAutoAddGameFormatLookup";
                    cmd.Parameters.AddWithValue("@gameFormatName", gameFormatName);
                    cmd.Parameters.AddWithValue("@autoInsertIfNotfound", autoInsertIfNotFound);

                    try
                    {
                        result = int.Parse(cmd.ExecuteScalar().ToString());
                    }
                    catch
                    {
                        result = -1;
                    }

                }


                finally
                {
                    cn.Close();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"Error 9712: An error occurred while trying to lookup GameFormatId {gameFormatName}. Error = {e}");
            }


            return result;

        }

        /// <summary>
        /// Returns -1 for a null list and 0 when nothing matches; otherwise it returns the id from
        /// the last entry that matched.
        /// </summary>
        public int LookupCategoryId(string[] parsedCategoryList, int sellerId)
        {
            int result = 0;

            if (parsedCategoryList == null)
            {
                return -1;
            }

            // Iterate across the category tree and find out if any single leaf raw category has a categoryid.
            // If we matched a raw category then use that category id, otherwise iterate across all parsedCategoryList leafs attempting to 
            // match category id. The code below after initialization will store the last known categoryid.
            try
            {
                foreach (string c in parsedCategoryList)
                {
                    string parsedCategory = c?.Trim();

                    // Null or empty entries are skipped without a query.
                    if (string.IsNullOrEmpty(c))
                    {
                        continue;
                    }

                    // Category text is capped at exactly 500 characters, unlike the 999 used by
                    // the name lookups.
                    if (parsedCategory.Length > 500)
                    {
                        parsedCategory = parsedCategory.Substring(0, 500);
                    }

                    // lookup parsed description, see if it matches category; if match step through each part of the parsedCategoryList
                    DataView dv = ExecuteCommand(this.dbConnectionStringAvalon, "CM.dbo.spCategoryAutoAssignLookupCategory @rawCategory=@rawCategory, @sellerId=@sellerId", 60,
                        new SqlParameter("@rawCategory", parsedCategory), new SqlParameter("@sellerId", sellerId)).DefaultView;
                    // Only the first row's categoryId is used; for entries "A", "B", "C" matching
                    // 12, nothing and 40, result becomes 12, then 40 after "12 40" is printed.
                    if (dv.Count > 0)
                    {
                        int categoryId = int.Parse(dv[0]["categoryId"].ToString());

                        if (result <= 0)
                        {
                            result = categoryId;
                        }
                        else if ((result > 0) && (result != categoryId))
                        {
                            Console.WriteLine("Multiple categoryId's found that do not match: {0} {1}", result, categoryId);
                            result = categoryId;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception stops the loop but keeps any id already found, so the result
                // reflects only the entries before the failure.
                Console.WriteLine($"An error occured looking up a category id. Error = {e}");
            }

            return result;
        }

        /// <summary>
        /// Runs one command and returns its rows in a new DataTable; errors from Open or Fill
        /// propagate to the caller after the connection is closed.
        /// </summary>
        private DataTable ExecuteCommand(string connectionString, string commandText, int commandTimeout, params SqlParameter[] parameters)
        {

            SqlConnection cn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter sda = new SqlDataAdapter();
            DataTable dt = new DataTable();

            try
            {
                cmd.CommandTimeout = commandTimeout;
                // The first two characters, lower-cased, pick the type: text starting "CM.dbo"
                // runs as Text with its @ parameters bound by name, and text starting "sp" runs as
                // a stored procedure; text under two characters makes Substring throw.
                cmd.CommandType = commandText.Substring(0, 2).ToLower() == "sp" ? CommandType.StoredProcedure : CommandType.Text;
                cmd.Connection = cn;
                cmd.CommandText = commandText;
                if (parameters != null)
                {
                    // A SqlParameter can belong to only one command's collection, so callers build
                    // new instances for each call, as LookupCategoryId does on every loop pass.
                    cmd.Parameters.AddRange(parameters);
                }
                cn.Open();
                sda.SelectCommand = cmd;
                sda.Fill(dt);
            }
            finally
            {
                // A failure while closing is only logged, so it can't replace an exception already
                // propagating from the try block.
                try
                {
                    cn.Close();
                }
                catch (Exception e)
                {
                    Console.WriteLine($"Error in command. Error = {e}");
                }
            }
            return dt;
        }
    }
}
