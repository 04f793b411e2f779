/*
 * Wraps SQL Server calls behind one method per operation: parse definitions, product matches,
 * auto-match queues and lists, screen captures, application state and the crawler price queue.
 * Most calls are stored procedures; a few use inline SQL. Connection strings come either from the
 * caller (Avalon only) or from named connectionStrings entries in the configuration file. A
 * typical method creates its own SqlConnection on one of those strings, runs one command and
 * closes the connection before returning a DataTable, DataSet, scalar or small typed object built
 * from reader rows. The parse definition save methods instead run on a connection and transaction
 * that the caller opened and owns. Error handling differs by method: some let exceptions
 * propagate, some record them in the shared ErrorManager, some send an alert email and return
 * null, and some swallow them and return a default such as 0, -1 or null.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Data.SqlClient;
using System.Web;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Lib;
using CountryTypes = WeldeMex.PSCommonLib.Types.CountryTypes;
using GenreTypes = WeldeMex.WelleRix.Types.GenreTypes;
using ProductCondition = WeldeMex.WelleRix.Types.ProductConditionTypes;
using ParseDefinitionRecord = WeldeMex.WelleRix.Types.ParseDefinitionRecord;
using ImageFormat = WeldeMex.PSCommonLib.Types.ImageFormat;
using ScreenShotType = WeldeMex.PSCommonLib.Types.ScreenShotType;

namespace WeldeMex.WelleRix.Lib
{
    /// <summary>
    /// Holds one connection string per database plus an ErrorManager and no other state. Apart from
    /// errors collecting in that manager, each call works independently of the others.
    /// </summary>
    public class DbHelper
    {
        /// <summary>
        /// Connection strings for each target database, any of which may be null. A method whose
        /// string is null fails when its connection is opened, because SqlConnection.Open needs an
        /// initialized ConnectionString.
        /// </summary>
        private string dbConnectionStringAvalon;
        private string dbConnectionStringScreenCapture;
        private string dbConnectionStringCrawlerStats;
        private string dbConnectionStringWeldemexDev;
        private string dbConnectionStringPSOPS;
        private string dbConnectionStringMAPViolation;
        /// <summary>
        /// Receives the errors that some methods catch and record instead of throwing. With the
        /// first constructor this is the caller's own instance, so the caller can read those errors
        /// afterwards.
        /// </summary>
        private ErrorManager errorManager;

        //Set this to 90 because Cron has 90 second timeout
        private const int COMMAND_TIMEOUT = 90;

        /// <summary>
        /// Sets only the Avalon string and leaves the other five null. An instance built this way
        /// therefore serves only the methods that connect through Avalon.
        /// </summary>
        public DbHelper(string dbConnString, ref ErrorManager em)
        {
            dbConnectionStringAvalon = dbConnString;
            errorManager = em;
        }

        public DbHelper()
        {
            // Each entry is looked up by name in the connectionStrings section. A missing entry
            // leaves its field null rather than throwing here, so a configuration gap shows up
            // only when a method using that database opens its connection.
            dbConnectionStringAvalon = ConfigurationManager.ConnectionStrings["Avalon"] == null ? null : ConfigurationManager.ConnectionStrings["Avalon"].ConnectionString;
            dbConnectionStringScreenCapture = ConfigurationManager.ConnectionStrings["ScreenCapture"] == null ? null : ConfigurationManager.ConnectionStrings["ScreenCapture"].ConnectionString;
            dbConnectionStringCrawlerStats = ConfigurationManager.ConnectionStrings["CrawlerStats"] == null ? null : ConfigurationManager.ConnectionStrings["CrawlerStats"].ConnectionString;
            dbConnectionStringWeldemexDev = ConfigurationManager.ConnectionStrings["Weldemex_dev"] == null ? null : ConfigurationManager.ConnectionStrings["Weldemex_dev"].ConnectionString;
            dbConnectionStringPSOPS = ConfigurationManager.ConnectionStrings["PSOPS"] == null ? null : ConfigurationManager.ConnectionStrings["PSOPS"].ConnectionString;
            dbConnectionStringMAPViolation = ConfigurationManager.ConnectionStrings["MAPViolation"] == null ? null : ConfigurationManager.ConnectionStrings["MAPViolation"].ConnectionString;

            // A fresh ErrorManager: errors recorded by this instance stay inside this helper and
            // are not shared with any caller-supplied manager.
            errorManager = new ErrorManager();
        }

        /// <summary>
        /// Inserts a product match and returns the ID the procedure reports through its InputOutput
        /// parameter, or 0 when that value cannot be parsed. No CommandTimeout is set, so
        /// SqlCommand's 30-second default applies. Exceptions from Open or ExecuteNonQuery
        /// propagate to the caller after the finally block closes the connection.
        /// </summary>
        public int ProductMatchInsertAll(int plpID, ProductCondition productCondition,
                                         string sellerProductID, string sellerPartNumber, int sellerID,
                                         decimal price, string shippingEstimate, string productURL,
                                         string productURLwithAffiliateCode, int modifiedBy)
        {
            int productMatchID = 0;

            SqlCommand macCommand = new SqlCommand();
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon);

            try
            {
                macCommand.CommandText = "Weldemex_dev.dbo.spProductMatchInsertAll";
                macCommand.CommandType = CommandType.StoredProcedure;

                //create the output parameter
                SqlParameter outputParam = new SqlParameter();
                // InputOutput rather than Output, so the starting value 0 is sent to the procedure
                // and replaced by the procedure's value after execution.
                outputParam.Direction = ParameterDirection.InputOutput;
                outputParam.ParameterName = "@product_match_id";
                outputParam.Value = 0;
                macCommand.Parameters.Add(outputParam);

                macCommand.Parameters.AddWithValue("@plp_id", plpID);
                // The condition enum is cast so the procedure receives its integer value.
                macCommand.Parameters.AddWithValue("@product_condition_id", (int)productCondition);
                // A null string argument, here or in the following lines, produces a parameter
                // whose Value is null. SqlClient treats that as not supplied, so either the
                // procedure's default applies or a missing-parameter error is raised.
                macCommand.Parameters.AddWithValue("@vendor_product_id", sellerProductID);
                macCommand.Parameters.AddWithValue("@vendor_part_number", sellerPartNumber);
                macCommand.Parameters.AddWithValue("@vendor_id", sellerID);
                macCommand.Parameters.AddWithValue("@price", price);
                macCommand.Parameters.AddWithValue("@retailerShippingEstimate", shippingEstimate);
                macCommand.Parameters.AddWithValue("@url", productURL);
                macCommand.Parameters.AddWithValue("@urlWithAffiliateCode", productURLwithAffiliateCode);
                macCommand.Parameters.AddWithValue("@modifiedBy", modifiedBy);

                sqlConn.Open();
                macCommand.Connection = sqlConn;
                macCommand.ExecuteNonQuery();

                //grab the new ID
                try
                {
                    // ToString on a DBNull output gives an empty string, which Int32.Parse
                    // rejects; the catch turns that, or any other non-integer output, into 0. For
                    // example, an output of 1234 returns 1234, while a NULL output returns 0.
                    productMatchID = Int32.Parse(macCommand.Parameters["@product_match_id"].Value.ToString());
                }
                catch
                {
                    productMatchID = 0;
                }

            }
            finally
            {
                // Close on a connection that never opened does nothing, so this is harmless when
                // Open itself was what failed.
                sqlConn.Close();
            }

            return productMatchID;
        }

        //Revby retailer ids
        public int[] GetActiveRetailerIDList()
        {
            // Values are stored boxed, exactly as the reader returns them; no conversion happens
            // until the final ToArray.
            ArrayList retailerIDList = new ArrayList();
            SqlConnection sqlConn = new SqlConnection();
            sqlConn.ConnectionString = dbConnectionStringAvalon;

            SqlCommand rrCommand = new SqlCommand();

            try
            {

                rrCommand.CommandText = "Weldemex_dev.dbo.spVendorList2";
                rrCommand.CommandTimeout = COMMAND_TIMEOUT;
                rrCommand.CommandType = CommandType.StoredProcedure;
                rrCommand.Connection = sqlConn;


                sqlConn.Open();
                // Rows arrive in the procedure's order, and the returned array keeps that order.
                SqlDataReader rrDR = rrCommand.ExecuteReader();

                while (rrDR.Read())
                {
                    retailerIDList.Add(rrDR["vendor_id"]);
                }

                // The reader is closed before the connection. If Read throws, the reader is left
                // to the connection Close in the finally block.
                rrDR.Close();

            }
            finally
            {
                sqlConn.Close();
            }
            // ArrayList.ToArray(typeof(int)) copies each element into an int array. It throws
            // InvalidCastException if any element is not a boxed int, such as a DBNull or a value
            // from a non-int column. No rows give an empty array.
            return (int[])retailerIDList.ToArray(typeof(int));

        }

        /// <summary>
        /// Runs the same vendor list procedure as GetActiveRetailerIDList but returns every column
        /// as a DataTable instead of only the IDs. Errors propagate.
        /// </summary>
        public DataTable GetActiveRetailerList()
        {
            SqlConnection sqlConn = new SqlConnection();
            sqlConn.ConnectionString = dbConnectionStringAvalon;

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            try
            {

                cmd.CommandText = "Weldemex_dev.dbo.spVendorList2";
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Connection = sqlConn;

                sqlConn.Open();
                da.SelectCommand = cmd;
                // Fill on an already open connection leaves it open, which is why the finally
                // block closes it explicitly.
                da.Fill(rTable);


            }
            finally
            {
                sqlConn.Close();
            }
            return rTable;

        }

        /// <summary>
        /// Loads the field list for one seller. On any failure the error is recorded in
        /// errorManager and the table is returned as filled so far, often empty. Callers therefore
        /// cannot tell a failure from a seller with no fields without checking the error manager.
        /// </summary>
        public DataTable GetParseDefinitionFields(int sellerID)
        {
            SqlConnection sqlConn = new SqlConnection();
            sqlConn.ConnectionString = dbConnectionStringAvalon;

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            try
            {

                cmd.CommandText = "Weldemex_dev.dbo.spParseDefinitionFieldList_v2";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.Parameters.AddWithValue("@sellerID", sellerID);
                cmd.Connection = sqlConn;

                sqlConn.Open();
                da.SelectCommand = cmd;
                da.Fill(rTable);


            }
            catch (System.Exception ex)
            {
                errorManager.AddSystemError(ex.Message, "Error while trying to load parse definition fields.");
            }
            finally
            {
                sqlConn.Close();
            }
            return rTable;
        }

        /// <summary>
        /// Loads all product attribute types. Errors are not caught and propagate after the
        /// connection closes.
        /// </summary>
        public DataTable GetProductAttributeTypes()
        {
            SqlConnection sqlConn = new SqlConnection();
            sqlConn.ConnectionString = dbConnectionStringAvalon;

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();


            try
            {
                cmd.CommandText = @"WeldeMex_dev.dbo.spProductAttributeTypeList";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.Connection = sqlConn;

                sqlConn.Open();
                da.SelectCommand = cmd;
                da.Fill(rTable);
            }
            finally
            {
                sqlConn.Close();
            }

            return rTable;
        }


        /// <summary>
        /// Unlike GetParseDefinitionFields, this returns null after recording a failure. Callers
        /// must check for null here rather than for an empty table.
        /// </summary>
        public DataTable GetParseDefinitionFieldEnrollmentTypes()
        {
            SqlConnection sqlConn = new SqlConnection();
            sqlConn.ConnectionString = dbConnectionStringAvalon;

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            try
            {

                // The procedure name has no database prefix, so it resolves in the default
                // database of the Avalon connection string.
                cmd.CommandText = "spParseDefinitionFieldTypeList";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.Connection = sqlConn;

                sqlConn.Open();
                da.SelectCommand = cmd;
                da.Fill(rTable);


            }
            catch (System.Exception ex)
            {
                errorManager.AddSystemError(ex.Message, "Error while trying to load parse definition field types.");
                rTable = null;
            }
            finally
            {
                sqlConn.Close();
            }
            return rTable;
        }

        /// <summary>
        /// Copies the old format of parse definition by calling the overloaded version with the extra param currentUserStr set as null.
        /// </summary>
        [Obsolete("Use overloaded function with parameter string currentUserStr.")]
        public void CopyParseDefinition(int retailerID, Guid parseDefinitionID, string parseDefinitionName)
        {
           // Passing null makes the overload below record the machine name as the user.
           CopyParseDefinition(retailerID, parseDefinitionID, parseDefinitionName, null);
        }

        /// <summary>
        /// Copies the existing parse definition for the given retailer based on the incoming parameters.
        /// </summary>
        /// <param name="retailerID">integer type that defines the retailer.</param>
        /// <param name="parseDefinitionID">Guid type that is a unique identifier for the parse definition belonging to the retailer.</param>
        /// <param name="parseDefinitionName">string type that is name of the the parse definition belonging to the retailer.</param>
        /// <param name="currentUserStr">string type that is the name of the user executing this code.</param>
        public void CopyParseDefinition(int retailerID, Guid parseDefinitionID, string parseDefinitionName, string currentUserStr)
        {
            // The using blocks dispose the command and connection even when ExecuteNonQuery
            // throws. Exceptions are not caught and reach the caller.
            using (SqlConnection avalonDbConnection = new SqlConnection(dbConnectionStringAvalon))
            {
                using (SqlCommand cmd = avalonDbConnection.CreateCommand())
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = COMMAND_TIMEOUT;
                    cmd.CommandText = "WeldeMex_dev.dbo.spParseDefinitionCopy";
                    cmd.Parameters.AddWithValue("@parseDefinitionID", parseDefinitionID);
                    cmd.Parameters.AddWithValue("@retailerID", retailerID);
                    cmd.Parameters.AddWithValue("@parseDefinitionName",parseDefinitionName);
                    // A null, empty or whitespace-only user name falls back to the local machine
                    // name; for example, a null currentUserStr records the host name. The save and
                    // delete methods use the same rule.
                    cmd.Parameters.AddWithValue("@username", string.IsNullOrWhiteSpace(currentUserStr) ? System.Environment.MachineName : currentUserStr);

                    avalonDbConnection.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the item records the procedure yields for one parse definition ID. Errors
        /// propagate.
        /// </summary>
        public DataTable GetParseDefinitionRecords(Guid parseDefinitionID)
        {
            SqlConnection sqlConn = new SqlConnection();
            sqlConn.ConnectionString = dbConnectionStringAvalon;

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            try
            {

                cmd.CommandText = "WeldeMex_dev.dbo.spParseDefinitionItemList";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.Connection = sqlConn;
                cmd.Parameters.AddWithValue("@parseDefinitionID", parseDefinitionID);

                sqlConn.Open();
                da.SelectCommand = cmd;
                da.Fill(rTable);


            }
            finally
            {
                sqlConn.Close();
            }
            return rTable;
        }

        /// <summary>
        /// Lists a retailer's parse definitions through a stored procedure. Compare
        /// GetAllParseDefinitionsByRetailer, which queries the table directly with its own filter
        /// and order.
        /// </summary>
        public DataTable GetParseDefinitions(int retailerID)
        {
            SqlConnection sqlConn = new SqlConnection();
            sqlConn.ConnectionString = dbConnectionStringAvalon;

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            try
            {

                cmd.CommandText = "WeldeMex_dev.dbo.spParseDefinitionListByRetailer";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.Connection = sqlConn;
                cmd.Parameters.AddWithValue("@retailerID", retailerID);


                sqlConn.Open();
                da.SelectCommand = cmd;
                da.Fill(rTable);

            }
            finally
            {
                sqlConn.Close();
            }

            return rTable;
        }

        /// <summary>
        /// Queries ParseDefinition2 with inline SQL instead of a procedure, keeping only rows whose
        /// recordStatus is 1. No CommandTimeout is set, so the 30-second default applies rather
        /// than COMMAND_TIMEOUT.
        /// </summary>
        public DataTable GetAllParseDefinitionsByRetailer(int retailerId)
        {
            DataTable rTable = new DataTable();

            using (SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon))
            {
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // Ordering by name and then by ID gives a repeatable order even when two
                    // definitions share a name. The NOLOCK hint reads without taking shared locks,
                    // so the query does not wait on writers.
                    cmd.CommandText = @"Select ParseDefinitionID, ParseDefinitionName, RetailerID, UseCount, Rank, GenreTypeID, RecordStatus, DateEntered, DateModified, enteredBy, modifiedBy
                                        FROM ParseDefinition2 (NOLOCK) 
                                        WHERE retailerId = @retailerID 
                                        AND recordStatus = 1
                                        Order by ParseDefinitionName asc, ParseDefinitionID asc";
                    cmd.Connection = sqlConn;
                    cmd.Parameters.AddWithValue("@retailerID", retailerId);

                    // The connection is already open when Fill runs, so the adapter leaves it open
                    // and the using block closes it.
                    sqlConn.Open();

                    using (SqlDataAdapter da = new SqlDataAdapter())
                    {
                        da.SelectCommand = cmd;
                        da.Fill(rTable);
                    }
                }
            }

            return rTable;
        }

        /// <summary>
        /// Returns whatever rows the procedure yields for one parse definition ID. Errors propagate
        /// after the connection closes.
        /// </summary>
        public DataTable GetParseDefinition(Guid parseDefinitionID)
        {
            SqlConnection sqlConn = new SqlConnection();
            sqlConn.ConnectionString = dbConnectionStringAvalon;

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            try
            {

                cmd.CommandText = "WeldeMex_dev.dbo.spParseDefinitionGet";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.Connection = sqlConn;
                cmd.Parameters.AddWithValue("@parseDefinitionID", parseDefinitionID);

                sqlConn.Open();
                da.SelectCommand = cmd;
                da.Fill(rTable);

            }
            finally
            {
                sqlConn.Close();
            }

            return rTable;
        }

        /// <summary>
        /// Returns the parse logic item rows the procedure yields for one parse definition ID.
        /// Errors propagate.
        /// </summary>
        public DataTable GetParseDefinitionLogicRecords(Guid parseDefinitionID)
        {
            SqlConnection sqlConn = new SqlConnection();
            sqlConn.ConnectionString = dbConnectionStringAvalon;

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            try
            {

                cmd.CommandText = "WeldeMex_dev.dbo.spParseLogicItemGet";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.Connection = sqlConn;
                cmd.Parameters.AddWithValue("@parseDefinitionID", parseDefinitionID);

                sqlConn.Open();
                da.SelectCommand = cmd;
                da.Fill(rTable);


            }
            finally
            {
                sqlConn.Close();
            }

            return rTable;
        }

        /// <summary>
        /// Returns the trimmed first column of the first row. If the procedure returns no rows,
        /// ExecuteScalar yields null and ToString throws NullReferenceException, which propagates
        /// after the connection closes. A DBNull value becomes an empty string.
        /// </summary>
        public string GetRetailerName(int retailerID)
        {
            SqlConnection sqlConn = new SqlConnection();
            sqlConn.ConnectionString = dbConnectionStringAvalon;

            SqlCommand cmd = new SqlCommand();
            string retName = string.Empty;

            try
            {

                cmd.CommandText = "WeldeMex_dev.dbo.spRetailerNameGet";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.Connection = sqlConn;
                cmd.Parameters.AddWithValue("@retailerID", retailerID);


                sqlConn.Open();
                retName = cmd.ExecuteScalar().ToString().Trim();


            }
            finally
            {
                sqlConn.Close();
            }

            return retName;
        }

        /// <summary>
        /// Calls a procedure in the CM database through the Avalon connection string; a three-part
        /// name like this requires CM to be on the same server.
        /// </summary>
        public DataTable GetRawDataProviders()
        {
            SqlConnection sqlConn = new SqlConnection();
            sqlConn.ConnectionString = dbConnectionStringAvalon;

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            try
            {
                cmd.CommandText = "CM.dbo.spRawDataSourceTypeList";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.Connection = sqlConn;

                sqlConn.Open();
                da.SelectCommand = cmd;
                da.Fill(rTable);

            }
            finally
            {
                sqlConn.Close();
            }

            return rTable;
        }
        
        
        /// <summary>
        /// Sends the product match IDs as one comma-separated string: a list of 3, 17 and 42
        /// becomes "3,17,42", and an empty list becomes an empty string. A null list makes
        /// String.Join throw ArgumentNullException before any connection is opened.
        /// </summary>
        public DataTable GetHasMAPSetForPMList(List<int> pmIDs)
        {
            SqlConnection sqlConn = new SqlConnection();
            sqlConn.ConnectionString = dbConnectionStringAvalon;

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            string productList = String.Join(",", pmIDs);

            try
            {
                // This procedure is addressed in the Avalon database by name, while other methods
                // name Weldemex_dev on the same connection string.
                cmd.CommandText = "Avalon.dbo.spGetHasMAPSetForPMList";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.Connection = sqlConn;
                cmd.Parameters.AddWithValue("@productMatchList", productList);

                sqlConn.Open();
                da.SelectCommand = cmd;
                da.Fill(rTable);
            }
            finally
            {
                sqlConn.Close();
            }

            return rTable;
        }
        
        
        /// <summary>
        /// Works like GetHasMAPSetForPMList but uses the PSOPS connection string and sends the
        /// seller as a second parameter. On an instance built with the single-string constructor
        /// this fails at Open.
        /// </summary>
        public DataTable GetContentStoreIDForPMList(List<int> pIDs, int sellerID)
        {
            SqlConnection sqlConn = new SqlConnection();
            sqlConn.ConnectionString = dbConnectionStringPSOPS;

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            string productList = String.Join(",", pIDs);

            try
            {
                cmd.CommandText = "PSOPS.dbo.spGetContentStoreIDForPMList";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.Connection = sqlConn;
                cmd.Parameters.AddWithValue("@sellerID", sellerID);
                cmd.Parameters.AddWithValue("@productList", productList);
                
                sqlConn.Open();
                da.SelectCommand = cmd;
                da.Fill(rTable);
            }
            finally
            {
                sqlConn.Close();
            }

            return rTable;
        }

        /// <summary>
        /// Saves the old format of parse definition record by calling the overloaded version with the extra param currentUserStr set as null.
        /// </summary>
        [Obsolete("Use overloaded function with parameter string currentUserStr.")]
        public Guid SaveParseDefinitionRecord(Guid parseDefinitionID, string parseDefinitionName, int retailerID, int rank, GenreTypes genre, ref SqlConnection sqlConn, ref SqlTransaction tx)
        {
            // Forwards null as the user, so the machine name is recorded.
            return SaveParseDefinitionRecord(parseDefinitionID, parseDefinitionName, retailerID, rank, genre, null, ref sqlConn, ref tx);
        }

        /// <summary>
        /// Saves the parse definition record for the given parameters.
        /// </summary>
        /// <param name="parseDefinitionID">Guid type that is a unique identifier for the parse definition belonging to the retailer.</param>
        /// <param name="parseDefinitionName">string type that is name of the the parse definition belonging to the retailer.</param>
        /// <param name="retailerID">integer type that defines the retailer.</param>
        /// <param name="rank">integer type that defines the rank of the parse definition for the retailer.</param>
        /// <param name="genre">Enum value of type GenreTypes that defines the genre of the retailer.</param>
        /// <param name="currentUserStr">string type that is the name of the user executing this code.</param>
        /// <param name="sqlConn">SqlConnection type that is a reference to the open database connection.</param>
        /// <param name="tx">SqlTransaction type that is a reference to a transaction object should there be one in place.</param>
        /// <returns>Guid type that is a unique identifier for the parse definition record.</returns>
        public Guid SaveParseDefinitionRecord(Guid parseDefinitionID, string parseDefinitionName, int retailerID, int rank, GenreTypes genre, string currentUserStr, ref SqlConnection sqlConn, ref SqlTransaction tx)
        {
            // Runs on the caller's connection and transaction. The caller must have opened sqlConn
            // and is responsible for commit or rollback and for closing it; the using block
            // disposes only the command.
            using (SqlCommand cmd = new SqlCommand("spParseDefinitionUpdate3", sqlConn, tx))
            {
                try
                {
                    // 0 removes the time limit, unlike the COMMAND_TIMEOUT used elsewhere, so a
                    // blocked save waits indefinitely.
                    cmd.CommandTimeout = 0;
                    cmd.CommandType = CommandType.StoredProcedure;

                    // Guid.Empty means there is no existing definition, so @parseDefinitionID is
                    // left out entirely and the procedure receives no ID.
                    if (!parseDefinitionID.Equals(Guid.Empty))
                    {
                        cmd.Parameters.AddWithValue("@parseDefinitionID", parseDefinitionID);
                    }

                    cmd.Parameters.AddWithValue("@parseDefinitionName", parseDefinitionName);
                    cmd.Parameters.AddWithValue("@retailerID", retailerID);
                    cmd.Parameters.AddWithValue("@rank", rank);
                    cmd.Parameters.AddWithValue("@genreTypeID", genre);
                    cmd.Parameters.AddWithValue("@userName", string.IsNullOrWhiteSpace(currentUserStr) ? System.Environment.MachineName : currentUserStr);

                    // The first column of the first row is taken as the definition ID. ToString
                    // followed by new Guid requires Guid-formatted text, so a missing result (null
                    // from ExecuteScalar) or a non-Guid value throws into the catch below.
                    parseDefinitionID = new Guid(cmd.ExecuteScalar().ToString());
                }
                catch (System.Exception ex)
                {
                    // After a recorded error the method returns the ID it was given, which is
                    // Guid.Empty for a new definition. Nothing is rolled back here; the
                    // transaction is left for the caller to handle.
                    errorManager.AddSystemError(ex.Message, "Error saving parse definition record");
                }
            }

            return parseDefinitionID;
        }

        /// <summary>
        /// Saves one item record inside the caller's transaction. For a new item it writes the
        /// generated ID back into pdr, so the passed record is changed in place. Exceptions are not
        /// caught.
        /// </summary>
        public void SaveParseDefinitionItemRecord(WeldeMex.WelleRix.Types.ParseDefinitionRecord pdr, Guid parseDefinitionID, ref SqlConnection sqlConn, ref SqlTransaction tx)
        {
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.CommandText = "spParseDefinitionRecordUpdate2";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Connection = sqlConn;
                cmd.Transaction = tx;

                //create the output parameter (PSCommonLib - ReturnValues(int) does not work!)
                SqlParameter outputParam = new SqlParameter("@parseDefinitionItemId", SqlDbType.Int);

                // A non-zero ID is sent as an input so the procedure updates that item. A zero ID
                // turns the same SqlParameter into the procedure's return value, so nothing is
                // sent under that name and the procedure's RETURN value is captured instead.
                if (pdr.ParseDefinitionItemID != 0)
                {
                    outputParam.Value = pdr.ParseDefinitionItemID;
                    cmd.Parameters.Add(outputParam);
                }
                else
                {
                    outputParam.Direction = ParameterDirection.ReturnValue;
                    cmd.Parameters.Add(outputParam);
                }

                // The remaining fields are copied one to one. Enum fields are cast to int, while
                // the other values rely on AddWithValue's type inference.
                cmd.Parameters.AddWithValue("@parseDefinitionID", parseDefinitionID);
                cmd.Parameters.AddWithValue("@sequenceID", pdr.SequenceID);
                cmd.Parameters.AddWithValue("@fieldTypeID", (int)pdr.ParseDefinitionField);
                cmd.Parameters.AddWithValue("@enrollmentTypeID", (int)pdr.FieldEnrollment);
                cmd.Parameters.AddWithValue("@beginText", pdr.BeginText);
                cmd.Parameters.AddWithValue("@beginTextPad", pdr.BeginTextPad);
                cmd.Parameters.AddWithValue("@endText", pdr.EndText);
                cmd.Parameters.AddWithValue("@endTextPad", pdr.EndTextPad);
                cmd.Parameters.AddWithValue("@regularExpression", pdr.RegularExpression);
                cmd.Parameters.AddWithValue("@beginBoundary", pdr.BeginLocationBoundary);
                cmd.Parameters.AddWithValue("@beginBoundaryText", pdr.BeginLocationBoundaryText);
                cmd.Parameters.AddWithValue("@endBoundary", pdr.EndLocationBoundary);
                cmd.Parameters.AddWithValue("@endBoundaryText", pdr.EndLocationBoundaryText);

                cmd.Parameters.AddWithValue("@prePendText", pdr.PrependText);
                cmd.Parameters.AddWithValue("@appendText", pdr.AppendText);
                cmd.Parameters.AddWithValue("@findText1", pdr.FindText1);
                cmd.Parameters.AddWithValue("@replaceText1", pdr.ReplaceText1);
                cmd.Parameters.AddWithValue("@findText2", pdr.FindText2);
                cmd.Parameters.AddWithValue("@replaceText2", pdr.ReplaceText2);
                cmd.Parameters.AddWithValue("@findText3", pdr.FindText3);
                cmd.Parameters.AddWithValue("@replaceText3", pdr.ReplaceText3);
                cmd.Parameters.AddWithValue("@findText4", pdr.FindText4);
                cmd.Parameters.AddWithValue("@replaceText4", pdr.ReplaceText4);
                cmd.Parameters.AddWithValue("@findText5", pdr.FindText5);
                cmd.Parameters.AddWithValue("@replaceText5", pdr.ReplaceText5);

                cmd.Parameters.AddWithValue("@overrideText", pdr.OverrideText);
                cmd.Parameters.AddWithValue("@retrieveURL", pdr.RetrieveURLAndAppendData);
                cmd.Parameters.AddWithValue("@notExists", pdr.NotExists);
                cmd.Parameters.AddWithValue("@exists", pdr.Exists);
                cmd.Parameters.AddWithValue("@ignoreCase", pdr.IgnoreCase);
                cmd.Parameters.AddWithValue("@removeHTMLTags", pdr.RemoveHTMLTags);
                cmd.Parameters.AddWithValue("@removeWhiteSpace", pdr.RemoveWhiteSpace);
                cmd.Parameters.AddWithValue("@translateHTMLEncoding", pdr.TranslateHTMLEncoding);
                cmd.Parameters.AddWithValue("@convertCurrency", pdr.ConvertCurrency);
                cmd.Parameters.AddWithValue("@removeNumbers", pdr.RemoveNumbers);
                cmd.Parameters.AddWithValue("@removeCharacters", pdr.RemoveCharacters);
                cmd.Parameters.AddWithValue("@validateNumericData", pdr.ValidateNumericData);
                cmd.Parameters.AddWithValue("@validateCharacterData", pdr.ValidateCharacterData);
                cmd.Parameters.AddWithValue("@validateDate", pdr.ValidateDate);
                cmd.Parameters.AddWithValue("@validateURL", pdr.ValidateURL);
                cmd.Parameters.AddWithValue("@validateNoHTMLTags", pdr.ValidateNoHTMLTags);

                cmd.Parameters.AddWithValue("@minimumLength", pdr.MinimumLength);
                cmd.Parameters.AddWithValue("@maximumLength", pdr.MaximumLength);
                cmd.Parameters.AddWithValue("@minimumValue", pdr.MinimumValue);
                cmd.Parameters.AddWithValue("@maximumValue", pdr.MaximumValue);

                cmd.Parameters.AddWithValue("@productAttributeTypeID", pdr.ProductAttributeTypeID);
                cmd.Parameters.AddWithValue("@notes", pdr.Notes);
                cmd.Parameters.AddWithValue("@contentSource", pdr.ContentSourceID);
                cmd.Parameters.AddWithValue("@contentDestination", pdr.ContentDestinationID);
                cmd.Parameters.AddWithValue("@startMarker", pdr.StartMarker);
                cmd.Parameters.AddWithValue("@endMarker", pdr.EndMarker);


                // Must run before the ID is read, because a ReturnValue parameter is filled only
                // after execution.
                cmd.ExecuteNonQuery();

                //retreive the return value
                if (pdr.ParseDefinitionItemID == 0)
                {
                    // Unboxes the procedure's RETURN value; for example, RETURN 5127 sets
                    // pdr.ParseDefinitionItemID to 5127. An item that already had a non-zero ID is
                    // left untouched.
                    pdr.ParseDefinitionItemID = (int)outputParam.Value;
                }
            }
        }

        /// <summary>
        /// Saves one logic record on the caller's connection and transaction. A zero
        /// ParseDefinitionLogicRecordID leaves the ID parameter out; unlike the item save, no
        /// generated ID is read back, so pdlr keeps 0. Exceptions propagate.
        /// </summary>
        public void SaveParseDefinitionLogicRecord(ParseDefinitionLogicRecord pdlr, Guid parseDefinitionID, ref SqlConnection sqlConn, ref SqlTransaction tx)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = COMMAND_TIMEOUT;
            cmd.CommandText = "spParseLogicItemInsert";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Connection = sqlConn;
            cmd.Transaction = tx;

            if (pdlr.ParseDefinitionLogicRecordID != 0)
            {
                cmd.Parameters.AddWithValue("@parseDefinitionLogicRecordId", pdlr.ParseDefinitionLogicRecordID);
            }

            cmd.Parameters.AddWithValue("@SequenceID", pdlr.SequenceID);
            cmd.Parameters.AddWithValue("@parseDefinitionID", parseDefinitionID);
            cmd.Parameters.AddWithValue("@logicA", pdlr.LogicA);
            cmd.Parameters.AddWithValue("@logicB", pdlr.LogicB);
            cmd.Parameters.AddWithValue("@logicC", pdlr.LogicC);
            // The compare type enum is cast so the procedure receives its integer value.
            cmd.Parameters.AddWithValue("@parseCompareTypeID", (int)pdlr.ParseCompareType);
            cmd.Parameters.AddWithValue("@logicObject", pdlr._Object);
            cmd.Parameters.AddWithValue("@preProcess", pdlr.PreProcess);

            cmd.ExecuteNonQuery();
        }

        public void SaveMasterParseDefinitionItemRecord()
        { }

        /// <summary>
        /// Deletes one item on its own connection, outside any transaction. A failure is recorded
        /// in errorManager and not rethrown, so callers see success unless they inspect the
        /// manager.
        /// </summary>
        public void DeleteParseDefinitionItem(int parseDefinitionItemID)
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon);

            SqlCommand cmd = new SqlCommand();

            try
            {
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "spParseDefinitionItemDelete";
                cmd.Connection = sqlConn;
                cmd.Parameters.AddWithValue("@parseDefinitionItemID", parseDefinitionItemID);


                sqlConn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                errorManager.AddSystemError(ex);
            }
            finally
            {
                sqlConn.Close();
            }
        }

        /// <summary>
        /// Same pattern as DeleteParseDefinitionItem, applied to a logic item: its own connection,
        /// and errors recorded rather than thrown.
        /// </summary>
        public void DeleteParseLogicItem(int parseLogicItemID)
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon);

            SqlCommand cmd = new SqlCommand();

            try
            {

                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "spParseLogicItemDelete";
                cmd.Connection = sqlConn;
                cmd.Parameters.AddWithValue("@parseLogicItemID", parseLogicItemID);


                sqlConn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                errorManager.AddSystemError(ex);
            }
            finally
            {
                sqlConn.Close();
            }
        }

        /// <summary>
        /// Deletes the old format of parse definition by calling the overloaded version with the extra param currentUserStr set as null.
        /// </summary>
        [Obsolete("Use overloaded function with parameter string currentUserStr.")]
        public void DeleteParseDefinition(Guid parseDefinitionID)
        {
            // Forwards null, so the machine name is recorded as the user.
            DeleteParseDefinition(parseDefinitionID, null);
        }

        /// <summary>
        /// Deletes the parse definition based on the given parameters.
        /// </summary>
        /// <param name="parseDefinitionID">Guid type that is a unique identifier for the parse definition belonging to the retailer.</param>
        /// <param name="currentUserStr">string type that is the name of the user executing this code. If null then set the user name to the machine name</param>
        public void DeleteParseDefinition(Guid parseDefinitionID, string currentUserStr)
        {
            // Unlike the item deletes, failures here are not caught; they propagate after the
            // connection closes.
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon);

            SqlCommand cmd = new SqlCommand();

            try
            {
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "spParseDefinitionDelete_v2";
                cmd.Connection = sqlConn;
                cmd.Parameters.AddWithValue("@parseDefinitionID", parseDefinitionID);
                cmd.Parameters.AddWithValue("@userName", string.IsNullOrWhiteSpace(currentUserStr) ? System.Environment.MachineName : currentUserStr);

                sqlConn.Open();
                cmd.ExecuteNonQuery();
            }
            finally
            {
                sqlConn.Close();
            }
        }

        /// <summary>
        /// Sends a state name and value to the application state procedure and returns whatever
        /// rows it selects. Errors from Open or Fill propagate.
        /// </summary>
        public DataTable ApplicationStateUpdate(String applicationStateName, String applicationStateValue)
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon);

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            try
            {

                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Connection = sqlConn;
                cmd.CommandText = "Avalon.dbo.spApplicationStateUpdate";
                cmd.Parameters.AddWithValue("@applicationStateName", applicationStateName);
                cmd.Parameters.AddWithValue("@applicationStateValue", applicationStateValue);


                sqlConn.Open();
                da.SelectCommand = cmd;
                da.Fill(rTable);
            }
            finally
            {
                // Close sits in its own try so that an exception from Close cannot replace an
                // exception already propagating from the try block.
                try
                {
                    sqlConn.Close();
                }
                catch { }
            }

            return rTable;
        }

        /// <summary>
        /// Fills a DataSet, so every result set the procedure returns becomes its own table, named
        /// Table, Table1 and so on by the adapter.
        /// </summary>
        public DataSet AvalonStatsGet()
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon);

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet dSet = new DataSet();

            try
            {
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Connection = sqlConn;
                cmd.CommandText = "Avalon.dbo.spAdminAvalonStats";


                sqlConn.Open();
                da.SelectCommand = cmd;
                da.Fill(dSet);
            }
            finally
            {
                try
                {
                    sqlConn.Close();
                }
                catch { }
            }

            return dSet;
        }

        /// <summary>
        /// Reads the stored state rows for one name. The using blocks close everything even on
        /// failure, and exceptions propagate.
        /// </summary>
        public DataTable ApplicationStateGet(String applicationStateName)
        {
            DataTable rTable = new DataTable();

            using (SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon))
            {
                sqlConn.Open();

                using (SqlCommand cmd = new SqlCommand(@"Avalon.dbo.spApplicationStateGet", sqlConn))
                {
                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        // The timeout, type and parameter are set after the adapter wraps the
                        // command; this works because Fill reads them only when it runs.
                        cmd.CommandTimeout = COMMAND_TIMEOUT;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@applicationStateName", applicationStateName);
                        da.SelectCommand = cmd;
                        da.Fill(rTable);
                    }
                }
            }

            return rTable;
        }
        /// <summary>
        /// Deletes the state for one name on its own connection. Exceptions propagate.
        /// </summary>
        public void ApplicationStateDelete(String applicationStateName)
        {
            using (SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon))
            {
                sqlConn.Open();

                using (SqlCommand cmd = new SqlCommand(@"Avalon.dbo.spApplicationStateDelete", sqlConn))
                {
                    cmd.CommandTimeout = COMMAND_TIMEOUT;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@applicationStateName", applicationStateName);

                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Calls the reset procedure with no parameters; what it clears is defined entirely by the
        /// procedure.
        /// </summary>
        public void ApplicationStateReset()
        {
            using (SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon))
            {
                sqlConn.Open();

                using (SqlCommand cmd = new SqlCommand(@"Avalon.dbo.spApplicationStateReset", sqlConn))
                {
                    cmd.CommandTimeout = COMMAND_TIMEOUT;
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the seller regex list. No CommandTimeout is set, so the 30-second default
        /// applies instead of COMMAND_TIMEOUT.
        /// </summary>
        public DataTable AutoMatchSellerRegExList()
        {
            DataTable data = new DataTable();
            SqlDataAdapter da = new SqlDataAdapter();

            using (SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon))
            {
                sqlConn.Open();

                using (SqlCommand cmd = new SqlCommand(@"WeldeMex_dev.dbo.spAutoMatchSellerRegExList", sqlConn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    da.SelectCommand = cmd;
                    da.Fill(data);
                }
            }

            return data;
        }

        /// <summary>
        /// Returns true when the procedure yields at least one row for the trimmed token together
        /// with the product, manufacturer and country, and false when it yields none.
        /// </summary>
        public bool AutoMatchDoesTokenalreadyExist(int productID, string possibleManufacturerPartNumber, int manufacturerID, CountryTypes country)
        {
            bool tokenExists = false;
            DataTable data = new DataTable();
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon);

            try
            {
                SqlDataAdapter da = new SqlDataAdapter();
                SqlCommand cmd = new SqlCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Connection = sqlConn;
                // A fixed 60-second limit is used here instead of COMMAND_TIMEOUT.
                cmd.CommandTimeout = 60;
                cmd.CommandText = @"Weldemex_dev.dbo.spAutoMatchDoesTokenAlreadyExistAsManufacturerPartNumberList";
                cmd.Parameters.AddWithValue("@productID", productID);
                // Trim runs while the parameters are built, so a null token throws
                // NullReferenceException before the connection opens; the finally block then
                // closes an unopened connection, which has no effect.
                cmd.Parameters.AddWithValue("@token", possibleManufacturerPartNumber.Trim());
                cmd.Parameters.AddWithValue("@manufacturerID", manufacturerID);
                // The country enum is passed as is; AddWithValue sends it as its underlying
                // integer type.
                cmd.Parameters.AddWithValue("@countryID", country);

                da.SelectCommand = cmd;

                // The connection is opened only after the command is fully built, just before
                // Fill.
                sqlConn.Open();
                da.Fill(data);
            }
            finally
            {
                sqlConn.Close();
            }

            // The result depends only on the row count: one or more rows give true, none gives
            // false.
            if (data != null && data.Rows.Count > 0)
            {
                tokenExists = true;
            }

            return tokenExists;
        }

        /// <summary>
        /// Loads the noise token list. This method and the next four share one pattern: open first,
        /// run one procedure with COMMAND_TIMEOUT, fill a table, close in finally, and let errors
        /// propagate.
        /// </summary>
        public DataTable AutoMatchNoiseTokenList()
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon);

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            try
            {
                sqlConn.Open();
                cmd.Connection = sqlConn;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"Weldemex_dev.dbo.spAutoMatchNoiseTokenList";
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                da.SelectCommand = cmd;
                da.Fill(rTable);
            }
            finally
            {
                sqlConn.Close();
            }
            return rTable;
        }

        /// <summary>
        /// Same pattern as AutoMatchNoiseTokenList, calling spAutoMatchNoiseTokenGameList instead.
        /// </summary>
        public DataTable AutoMatchNoiseTokenGameList()
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon);

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            try
            {
                sqlConn.Open();
                cmd.Connection = sqlConn;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"Weldemex_dev.dbo.spAutoMatchNoiseTokenGameList";
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                da.SelectCommand = cmd;
                da.Fill(rTable);
            }
            finally
            {
                sqlConn.Close();
            }
            return rTable;
        }

        /// <summary>
        /// Loads the full synonym list with no filter.
        /// </summary>
        public DataTable AutoMatchSynonymList()
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon);

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            try
            {
                sqlConn.Open();
                cmd.Connection = sqlConn;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"Weldemex_dev.dbo.spAutoMatchSynonymList";
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                da.SelectCommand = cmd;
                da.Fill(rTable);
            }
            finally
            {
                sqlConn.Close();
            }
            return rTable;
        }

        /// <summary>
        /// Filters synonyms by one token; a null token becomes a parameter with no value, which
        /// SqlClient treats as not supplied.
        /// </summary>
        public DataTable AutoMatchSynonymListByToken(string token)
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon);

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            try
            {
                sqlConn.Open();
                cmd.Connection = sqlConn;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"Weldemex_dev.dbo.spAutoMatchSynonymListByToken";
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.Parameters.AddWithValue("@token", token);
                da.SelectCommand = cmd;
                da.Fill(rTable);
            }
            finally
            {
                sqlConn.Close();
            }
            return rTable;
        }

        /// <summary>
        /// Lists the additional search terms for one plp ID.
        /// </summary>
        public DataTable GetAutoMatchAdditionalSearchTermsByPlpID(int plpID)
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon);

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            try
            {
                sqlConn.Open();
                cmd.Connection = sqlConn;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"Weldemex_dev.dbo.spAutoMatchAdditionalTermForSearchList";
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.Parameters.AddWithValue("@plpID", plpID);
                da.SelectCommand = cmd;
                da.Fill(rTable);
            }
            finally
            {
                sqlConn.Close();
            }
            return rTable;
        }
        /// <summary>
        /// Runs two procedures in sequence on separate connections: first the audit deactivation,
        /// then the deactivated-match insert, tagged with the AutoMatch modifier type and with
        /// processID as the server. They share no transaction, so if the second fails the first has
        /// already taken effect. Rows returned by either are filled into a local table and dropped.
        /// No CommandTimeout is set, so the 30-second default applies.
        /// </summary>
        public void AutoMatchDeactivateMatch(int productID, string sellerName, int sellerID, int reasonID, string productURL, string processID)
        {
            DataTable data = new DataTable();
            SqlDataAdapter da = new SqlDataAdapter();

            using (SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon))
            {
                sqlConn.Open();

                using (SqlCommand cmd = new SqlCommand(@"WeldeMex_dev.dbo.spAutoMatchAuditDeactivate", sqlConn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.AddWithValue("@sellerID", sellerID);
                    cmd.Parameters.AddWithValue("@productID", productID);
                    cmd.Parameters.AddWithValue("@autoMatchAuditTypeID", reasonID);
                    da.SelectCommand = cmd;
                    da.Fill(data);
                }
            }

            using (SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon))
            {
                sqlConn.Open();

                using (SqlCommand cmd = new SqlCommand(@"WeldeMex_dev.dbo.spProductMatchDeactivatedInsert", sqlConn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    // The modifier type is cast to int so the procedure receives its numeric
                    // value.
                    cmd.Parameters.AddWithValue("@modifiedByType", (int)WeldeMex.WelleRix.Types.ModifiedByTypes.AutoMatch);
                    cmd.Parameters.AddWithValue("@productID", productID);
                    cmd.Parameters.AddWithValue("@sellerID", sellerID);
                    cmd.Parameters.AddWithValue("@server", processID);
                    da.SelectCommand = cmd;
                    da.Fill(data);
                }
            }
        }

        /// <summary>
        /// Resolves a manufacturer name to an ID and returns 0 on any failure inside the command
        /// block: a null name, a NULL or non-numeric result, or a database error. Open sits outside
        /// that try, so connection failures propagate.
        /// </summary>
        public int LookupManufacturerIDByName(string manufacturerName)
        {
            int mfgId = 0;

            using (SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon))
            {
                sqlConn.Open();

                using (SqlCommand cmd = new SqlCommand(@"Weldemex_dev.dbo.spProductAutoAddMfgLookup", sqlConn))
                {
                    try
                    {
                        // URL-decodes before trimming, so "A%26B" becomes "A&B" and plus signs
                        // become spaces. HttpUtility.UrlDecode returns null for null input, and
                        // Trim then throws into the empty catch.
                        manufacturerName = System.Web.HttpUtility.UrlDecode(manufacturerName).Trim();

                        // Names longer than 1000 characters are cut to their first 999; for
                        // example, 1200 characters become 999, while a name of exactly 1000 is
                        // kept whole.
                        if (manufacturerName.Length > 1000)
                        {
                            manufacturerName = manufacturerName.Substring(0, 999);
                        }

                        cmd.CommandTimeout = COMMAND_TIMEOUT;
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("mfgName", manufacturerName);
                        // Parses the scalar's text, so 42 gives 42. A null scalar throws on
                        // ToString, and DBNull gives an empty string that Parse rejects; both end
                        // as 0.
                        mfgId = Int32.Parse(cmd.ExecuteScalar().ToString());
                    }
                    catch
                    { }
                    
                }
            }

            return mfgId;
        }

        public DataTable GetRegExProductIDByRetailer(int retailerID)
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon);

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            try
            {
                sqlConn.Open();
                cmd.Connection = sqlConn;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"SiteSpy.dbo.spSiteSpyRegExListBySiteID";
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.Parameters.AddWithValue("@siteID", retailerID);
                cmd.Parameters.AddWithValue("@regExTypeID", (int)WeldeMex.PSCommonLib.Types.RegExTypes.ProductId);
                da.SelectCommand = cmd;
                da.Fill(rTable);
            }
            finally
            {
                sqlConn.Close();
            }
            return rTable;
        }


        /// <summary>
        /// Returns the retailer ID to emulate for a raw data source type, or 0 when the scalar is
        /// null, empty or not an integer. Failures at Open are not caught and propagate after the
        /// finally block has tried to close the connection.
        /// </summary>
        public int LookupRetailerIDToEmulate(int rawDataSourceTypeID)
        {
            SqlConnection sqlConn = new SqlConnection();
            SqlCommand cmd = new SqlCommand();
            int sourceID = 0;

            try
            {
                sqlConn.ConnectionString = dbConnectionStringAvalon;
                sqlConn.Open();

                cmd.CommandText = "CM.dbo.spRawDataSourceTypeListRetailerToEmulate";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.Connection = sqlConn;
                cmd.Parameters.AddWithValue("@rawDataSourceTypeID", rawDataSourceTypeID);

                try
                {
                    // Trimming lets padded results such as " 37 " parse as 37.
                    sourceID = Int32.Parse(cmd.ExecuteScalar().ToString().Trim());
                }
                catch
                {
                    sourceID = 0;
                }



            }
            finally
            {
                // Close is wrapped in its own try so a failure there cannot hide an exception that
                // is already propagating.
                if (sqlConn != null)
                {
                    try
                    {
                        sqlConn.Close();
                    }
                    catch { }
                }
            }


            return sourceID;
        }

        public DataTable GetSellerLocalStoresByNearbyZipcode(string zipcode, int? sellerID)
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon);

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            try
            {
                sqlConn.Open();
                cmd.Connection = sqlConn;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"WeldeMex_dev.dbo.spSellerLocalStoreListByNearbyZipcode";
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.Parameters.AddWithValue("@zipcode", zipcode);

                if (sellerID.HasValue)
                {
                    cmd.Parameters.AddWithValue("@sellerID", sellerID.Value);
                }

                da.SelectCommand = cmd;
                da.Fill(rTable);
            }
            finally
            {
                sqlConn.Close();
            }
            return rTable;

        }

        /// <summary>
        /// Returns the relative paths of one screen capture from the first column of each row,
        /// skipping blank ones. Uses the ScreenCapture connection string, so it fails at Open on an
        /// instance built with the single-string constructor.
        /// </summary>
        public IEnumerable<string> ScreenCaptureList(long screenCaptureID)
        {
            List<string> pathList = new List<string>();

            using (SqlConnection screenCaptureDbConnection = new SqlConnection(dbConnectionStringScreenCapture))
            {
                using (SqlCommand cmd = screenCaptureDbConnection.CreateCommand())
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = @"ScreenCapture.dbo.spScreenCaptureList";
                    cmd.CommandTimeout = COMMAND_TIMEOUT;
                    cmd.Parameters.AddWithValue("@screenCaptureID", screenCaptureID);

                    screenCaptureDbConnection.Open();

                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // GetString throws SqlNullValueException on a NULL column, so the
                            // whitespace check filters only empty or blank strings, not NULLs.
                            var relativePath = dr.GetString(0);

                            if (!string.IsNullOrWhiteSpace(relativePath))
                            {
                                pathList.Add(relativePath);
                            }
                        }
                    }
                }
            }

            return pathList;
        }

        /// <summary>
        /// Returns each row's pageNumber as text, in row order; a NULL pageNumber becomes an empty
        /// string through DBNull.ToString. Uses the MAPViolation connection string.
        /// </summary>
        public IEnumerable<string> SellerScreenCapturePageNumbers(int sellerID, long screenCaptureID)
        {
            List<string> pageCaptureList = new List<string>();

            using (SqlConnection mapDbConnection = new SqlConnection(dbConnectionStringMAPViolation))
            {
                using (SqlCommand cmd = mapDbConnection.CreateCommand())
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "MAPViolation.dbo.spSellerScreenCapturePageNumbers";
                    cmd.CommandTimeout = COMMAND_TIMEOUT;
                    cmd.Parameters.AddWithValue("@sellerID", sellerID);
                    cmd.Parameters.AddWithValue("@screenCaptureID", screenCaptureID);

                    mapDbConnection.Open();

                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            pageCaptureList.Add(dr["pageNumber"].ToString());
                        }
                    }
                }
            }
            return pageCaptureList;
        }

        /// <summary>
        /// Returns true when the queue count for the product match is above zero.
        /// </summary>
        public bool CheckProductMatchInSSGQueue(long productMatchID)
        {
            bool isInSSGQueue = false;

            using (SqlConnection mapDbConnection = new SqlConnection(dbConnectionStringMAPViolation))
            {
                using (SqlCommand cmd = mapDbConnection.CreateCommand())
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "MAPViolation.dbo.spMapMonitorScreenshotQueueCount";
                    cmd.CommandTimeout = COMMAND_TIMEOUT;
                    cmd.Parameters.AddWithValue("@productMatchID", productMatchID);

                    mapDbConnection.Open();

                    // The unboxing cast requires the scalar to be an int. No row (a null scalar)
                    // throws NullReferenceException, and a bigint or decimal count throws
                    // InvalidCastException; neither is caught.
                    if ((int)cmd.ExecuteScalar() > 0)
                    {
                        isInSSGQueue = true;
                    }
                }
            }
            return isInSSGQueue;
        }

        /// <summary>
        /// Returns four strings: product match ID, screen capture ID, screenshot path and date
        /// modified. Each is null for a NULL column, and all four stay null when no row comes back.
        /// If several rows are returned, each overwrites the array, so the last row wins.
        /// </summary>
        public string[] CheckProductMatchInMAPMonitorStatusCurrent(long productMatchID)
        {
            string[] pmStatusCurrent = new string[4];
            using (SqlConnection mapDbConnection = new SqlConnection(dbConnectionStringMAPViolation))
            {
                using (SqlCommand cmd = mapDbConnection.CreateCommand())
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "MAPViolation.dbo.spMAPMonitorScreenshotsStautsCurrentByProductMatchID";
                    cmd.CommandTimeout = COMMAND_TIMEOUT;
                    cmd.Parameters.AddWithValue("@productMatchID", productMatchID);

                    mapDbConnection.Open();

                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            pmStatusCurrent[0] = dr["productMatchID"] != System.DBNull.Value ? dr["productMatchID"].ToString() : null;
                            pmStatusCurrent[1] = dr["screenCaptureID"] != System.DBNull.Value ? dr["screenCaptureID"].ToString() : null;
                            pmStatusCurrent[2] = dr["screenshotPath"] != System.DBNull.Value ? dr["screenshotPath"].ToString() : null;
                            // dateModified is formatted by DateTime.ToString under the current
                            // culture.
                            pmStatusCurrent[3] = dr["dateModified"] != System.DBNull.Value ? dr["dateModified"].ToString() : null;
                        }
                    }
                }
            }
            return pmStatusCurrent;
        }

        /// <summary>
        /// Returns the first result set of the review procedure, or null on any failure, including
        /// a procedure that returns no result set (Tables[0] throws) or a database error. The
        /// connection is never opened explicitly: Fill opens it and, having found it closed, closes
        /// it again.
        /// </summary>
        public DataTable CheckProductMatchInReviewStatus(long productMatchID)
        {
            using (SqlConnection mapDbConnection = new SqlConnection(dbConnectionStringMAPViolation))
            {
                using (SqlCommand cmd = mapDbConnection.CreateCommand())
                {
                    SqlDataAdapter da = new SqlDataAdapter();
                    DataSet screenshotDS = new DataSet();

                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "MAPViolation.dbo.spMAPMonitorReviewByProductMatchID";
                    cmd.CommandTimeout = COMMAND_TIMEOUT;
                    cmd.Parameters.AddWithValue("@productMatchID", productMatchID);

                    da.SelectCommand = cmd;

                    try
                    {
                        da.Fill(screenshotDS);
                        return screenshotDS.Tables[0];
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Same shape as CheckProductMatchInReviewStatus, for the IPU status procedure; null means
        /// a failure or no result set.
        /// </summary>
        public DataTable CheckProductMatchUpdatedStatus(long productMatchID)
        {
            using (SqlConnection mapDbConnection = new SqlConnection(dbConnectionStringMAPViolation))
            {
                using (SqlCommand cmd = mapDbConnection.CreateCommand())
                {
                    SqlDataAdapter da = new SqlDataAdapter();
                    DataSet screenshotDS = new DataSet();

                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "MAPViolation.dbo.spMapMonitorScreenshotRequiringReviewIPUStatusGet";
                    cmd.CommandTimeout = COMMAND_TIMEOUT;
                    cmd.Parameters.AddWithValue("@productMatchID", productMatchID);

                    da.SelectCommand = cmd;

                    try
                    {
                        da.Fill(screenshotDS);
                        return screenshotDS.Tables[0];
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a screen capture row and returns its new ID, plus two storage paths and a
        /// virtual directory through out parameters. When execution or reading the outputs fails,
        /// it returns 0 with empty strings. Open failures propagate.
        /// </summary>
        public long InsertScreenShot(int productID, int sellerID, long productMatchID, string imageSourceURL,
                                     string physicalFileName, string physicalLocationPathInStorage, int screenCaptureStorageID,
                                     WeldeMex.PSCommonLib.Types.ImageFormat screenCaptureImageFormat,
                                     WeldeMex.PSCommonLib.Types.ScreenShotType screenCaptureTypeID,
                                     DateTime dateCollected,
                                     out string screenCaptureInternalStorageLocationPath,
                                     out string screenCaptureExternalStorageLocationPath,
                                     out string virtualDirectory,
                                     long masterImageCatalogID,
                                     int imageSequenceID)
        {
            long screenCaptureID = 0;

            using (SqlConnection sqlConn = new SqlConnection(dbConnectionStringScreenCapture))
            {
                sqlConn.Open();

                using (SqlCommand cmd = new SqlCommand(@"ScreenCapture.dbo.spScreenCaptureInsert", sqlConn))
                {
                    cmd.CommandTimeout = COMMAND_TIMEOUT;
                    cmd.CommandType = CommandType.StoredProcedure;

                    // The out values are set to empty strings before the procedure call, so they
                    // still hold empty strings when the call in the try below fails.
                    screenCaptureInternalStorageLocationPath = String.Empty;
                    screenCaptureExternalStorageLocationPath = String.Empty;
                    virtualDirectory = string.Empty;

                    // Optional inputs are sent only when meaningful: IDs at or below zero are left
                    // out, so productID 0 means @productID is not supplied to the procedure.
                    if (productID > 0)
                    {
                        cmd.Parameters.AddWithValue("@productID", productID);
                    }
                    if (sellerID > 0)
                    {
                        cmd.Parameters.AddWithValue("@sellerID", sellerID);
                    }
                    if (productMatchID > 0)
                    {
                        cmd.Parameters.AddWithValue("@productMatchID", productMatchID);
                    }
                    // Only an empty string is excluded; a null URL passes this check and is added
                    // as a parameter with no value.
                    if (imageSourceURL != String.Empty)
                    {
                        cmd.Parameters.AddWithValue("@imageSourceURL", imageSourceURL);
                    }
                    cmd.Parameters.AddWithValue("@physicalFileName", physicalFileName);
                    cmd.Parameters.AddWithValue("@physicalLocationPathInStorage", physicalLocationPathInStorage);
                    cmd.Parameters.AddWithValue("@screenCaptureStorageID", screenCaptureStorageID);
                    // Both enums are sent as their underlying integer values.
                    cmd.Parameters.AddWithValue("@screenCaptureImageFormatID", screenCaptureImageFormat);
                    cmd.Parameters.AddWithValue("@screenCaptureTypeID", screenCaptureTypeID);
                    cmd.Parameters.AddWithValue("@dateCollected", dateCollected);
                    if (masterImageCatalogID > 0)
                    {
                        cmd.Parameters.AddWithValue("@masterScreenCaptureID", masterImageCatalogID);
                    }
                    if (imageSequenceID > 0)
                    {
                        cmd.Parameters.AddWithValue("@imageSequenceID", imageSequenceID);
                    }

                    //get the return values
                    SqlParameter screenCaptureExternalStorageLocationPathReturnValue = new SqlParameter();
                    // Variable-length output parameters need an explicit Size: the two storage
                    // paths allow 500 characters and the virtual directory 50.
                    screenCaptureExternalStorageLocationPathReturnValue.ParameterName = "@screenCaptureExternalStorageLocationPath";
                    screenCaptureExternalStorageLocationPathReturnValue.Direction = ParameterDirection.Output;
                    screenCaptureExternalStorageLocationPathReturnValue.SqlDbType = SqlDbType.VarChar;
                    screenCaptureExternalStorageLocationPathReturnValue.Size = 500;
                    cmd.Parameters.Add(screenCaptureExternalStorageLocationPathReturnValue);

                    SqlParameter screenCaptureInternalStorageLocationPathReturnValue = new SqlParameter();
                    screenCaptureInternalStorageLocationPathReturnValue.ParameterName = "@screenCaptureInternalStorageLocationPath";
                    screenCaptureInternalStorageLocationPathReturnValue.Direction = ParameterDirection.Output;
                    screenCaptureInternalStorageLocationPathReturnValue.SqlDbType = SqlDbType.VarChar;
                    screenCaptureInternalStorageLocationPathReturnValue.Size = 500;
                    cmd.Parameters.Add(screenCaptureInternalStorageLocationPathReturnValue);

                    SqlParameter screenCaptureIDReturnValue = new SqlParameter();
                    screenCaptureIDReturnValue.ParameterName = "@screenCaptureID";
                    screenCaptureIDReturnValue.Direction = ParameterDirection.Output;
                    // BigInt matches the long that the result is parsed into.
                    screenCaptureIDReturnValue.SqlDbType = SqlDbType.BigInt;
                    cmd.Parameters.Add(screenCaptureIDReturnValue);

                    SqlParameter virtualDirectoryReturnValue = new SqlParameter();
                    virtualDirectoryReturnValue.ParameterName = "@virtualDirectory";
                    virtualDirectoryReturnValue.Direction = ParameterDirection.Output;
                    virtualDirectoryReturnValue.SqlDbType = SqlDbType.VarChar;
                    virtualDirectoryReturnValue.Size = 50;
                    cmd.Parameters.Add(virtualDirectoryReturnValue);

                    try
                    {
                        cmd.ExecuteNonQuery();

                        // A DBNull ID gives an empty string that long.Parse rejects, so the catch
                        // leaves the ID at 0 and every path empty. A DBNull path by itself just
                        // becomes an empty string.
                        screenCaptureID = long.Parse(cmd.Parameters["@screenCaptureID"].Value.ToString());
                        screenCaptureExternalStorageLocationPath = cmd.Parameters["@screenCaptureExternalStorageLocationPath"].Value.ToString();
                        screenCaptureInternalStorageLocationPath = cmd.Parameters["@screenCaptureInternalStorageLocationPath"].Value.ToString();
                        virtualDirectory = cmd.Parameters["@virtualDirectory"].Value.ToString();
                    }
                    catch
                    { }
                }
            }

            return screenCaptureID;
        }

        /// <summary>
        /// Logs one crawler process row in CrawlerStats. Errors propagate after the connection
        /// closes.
        /// </summary>
        public void InsertCrawlerProcessHistory(string processID, int sellerID, string ipAddress, WeldeMex.PSCommonLib.Types.CrawlerType crawlerTypeID)
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringCrawlerStats);

            SqlCommand cmd = new SqlCommand();

            try
            {
                sqlConn.Open();

                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Connection = sqlConn;
                cmd.CommandText = @"CrawlerStats.dbo.[spProcessHistoryInsert]";
                cmd.Parameters.AddWithValue("@processID", processID);
                cmd.Parameters.AddWithValue("@ipAddress", ipAddress);
                cmd.Parameters.AddWithValue("@sellerID", sellerID);
                cmd.Parameters.AddWithValue("@crawlerTypeID", crawlerTypeID);

                cmd.ExecuteNonQuery();
            }
            finally
            {
                sqlConn.Close();
            }
        }

        /// <summary>
        /// Marks one screen capture as failed, by ID. Errors propagate.
        /// </summary>
        public void UpdateScreenShotFailure(long screenCaptureID)
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringScreenCapture);

            SqlCommand cmd = new SqlCommand();

            try
            {
                sqlConn.Open();

                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Connection = sqlConn;
                cmd.CommandText = @"ScreenCapture.dbo.[spScreenCaptureUpdateFailure]";
                cmd.Parameters.AddWithValue("@screenCaptureID", screenCaptureID);

                cmd.ExecuteNonQuery();
            }
            finally
            {
                sqlConn.Close();
            }
        }

        /// <summary>
        /// Pops one price update request and returns its payload reference, converted by GetDBValue
        /// with string.Empty as its default argument. Errors propagate.
        /// </summary>
        public string PopNextPriceUpdateRequest(string ipAddress, string processID)
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringCrawlerStats);

            SqlCommand cmd = new SqlCommand();
            string payloadReference = string.Empty;

            try
            {
                sqlConn.Open();
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Connection = sqlConn;
                cmd.CommandText = @"CrawlerStats.dbo.[spCrawlerQueuePricePopAndLog]";
                cmd.Parameters.AddWithValue("@ipAddress", ipAddress);
                cmd.Parameters.AddWithValue("@processID", processID);

                payloadReference = cmd.ExecuteScalar().GetDBValue(string.Empty);
            }
            finally
            {
                sqlConn.Close();
            }

            return payloadReference;

        }

        /// <summary>
        /// Pops one auto-match queue entry and maps it to a ProductToMatch. Returns null when the
        /// procedure returns no row or when anything inside the try fails; failures also send an
        /// alert email through EmailHelper. Open is outside the try, so connection failures
        /// propagate without an email.
        /// </summary>
        public ProductToMatch PopNextAutoMatchRequest(string ipAddress)
        {
            using (SqlConnection sqlConn = new SqlConnection(dbConnectionStringCrawlerStats))
            {
                sqlConn.Open();

                using (SqlCommand cmd = new SqlCommand(@"CrawlerStats.dbo.spAutomatchQueuePop", sqlConn))
                {
                    try
                    {
                        cmd.CommandTimeout = COMMAND_TIMEOUT;
                        cmd.CommandType = CommandType.StoredProcedure;

                        // SingleRow tells the provider that only the first row is needed, and only
                        // that row is read.
                        SqlDataReader dr = cmd.ExecuteReader(System.Data.CommandBehavior.SingleRow);

                        if (dr.Read())
                        {
                            // Each column is converted with a default argument: -1 for the IDs, 1
                            // for the state before the cast to ProductState, DateTime.MinValue for
                            // the two dates and byte 0 for the count.
                            return new ProductToMatch(dr["productID"].GetDBValue(-1),
                                                        dr["sellerID"].GetDBValue(-1),
                                                        (ProductState)dr["stateID"].GetDBValue(1),
                                                        dr["lastFullMatchDate"].GetDBValue(DateTime.MinValue),
                                                        dr["lastRematchDate"].GetDBValue(DateTime.MinValue),
                                                        dr["stateSixCount"].GetDBValue((byte)0));
                        }

                        // Reached when the queue yields no row; callers see the same null as for a
                        // failure.
                        return null;
                    }
                    catch (System.Exception ex)
                    {
                        EmailHelper.SendEmail("Error in spCrawlerQueueAMPopAndLog", ex.ToString(), "dev.alerts@mailhost.example", "systems@mailhost.example", "mailserver.example");
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the rate-limit flags for one product and seller through the Weldemex_dev
        /// connection string. Returns null when there is no row or on failure, and a failure also
        /// sends an alert email.
        /// </summary>
        public SellerToMatch CheckSellerToMatch(int productID, int sellerID, string ipAddress, string processID)
        {
            using (SqlConnection sqlConn = new SqlConnection(dbConnectionStringWeldemexDev))
            {
                sqlConn.Open();

                using (SqlCommand cmd = new SqlCommand(@"Weldemex_dev.dbo.spAutomatchCheckSeller", sqlConn))
                {
                    try
                    {
                        cmd.CommandTimeout = COMMAND_TIMEOUT;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("productID", productID);
                        cmd.Parameters.AddWithValue("sellerID", sellerID);
                        cmd.Parameters.AddWithValue("ipAddress", ipAddress);
                        cmd.Parameters.AddWithValue("processID", processID);

                        SqlDataReader dr = cmd.ExecuteReader(System.Data.CommandBehavior.SingleRow);

                        if (dr.Read())
                        {
                            return new SellerToMatch(dr["sellerID"].GetDBValue(-1),
                                                        dr["ipHourRequestsExceeded"].GetDBValue(false),
                                                        dr["ipMinuteRequestsExceeded"].GetDBValue(false),
                                                        dr["globalHourRequestsExceeded"].GetDBValue(false),
                                                        dr["globalMinuteRequestsExceeded"].GetDBValue(false)
                                                        );
                        }

                        return null;
                    }
                    catch (System.Exception ex)
                    {
                        EmailHelper.SendEmail("Error in spAutomatchCheckSeller", ex.ToString(), "dev.alerts@mailhost.example", "systems@mailhost.example", "mailserver.example");
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Lists sellers for re-audit with their rate-limit flags plus matchExists and url.
        /// Although it calls a CrawlerStats procedure, it connects through the Weldemex_dev string,
        /// so that server must reach both databases. An empty list means no rows; null means a
        /// failure, after an alert email.
        /// </summary>
        public List<SellerToMatch> ListPotentialSellersToMatchReaudit(int productID, string ipAddress, string processID)
        {
            using (SqlConnection sqlConn = new SqlConnection(dbConnectionStringWeldemexDev))
            {
                sqlConn.Open();

                using (SqlCommand cmd = new SqlCommand(@"CrawlerStats.dbo.spAutomatchListSellersReaudit", sqlConn))
                {
                    try
                    {
                        cmd.CommandTimeout = COMMAND_TIMEOUT;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("productID", productID);
                        cmd.Parameters.AddWithValue("ipAddress", ipAddress);
                        cmd.Parameters.AddWithValue("processID", processID);

                        SqlDataReader dr = cmd.ExecuteReader();
                        List<SellerToMatch> sellersToMatch = new List<SellerToMatch>();

                        while (dr.Read())
                        {
                            var aSellerToMatch = new SellerToMatch(dr["sellerID"].GetDBValue(-1),
                                                    dr["ipHourRequestsExceeded"].GetDBValue(false),
                                                    dr["ipMinuteRequestsExceeded"].GetDBValue(false),
                                                    dr["globalHourRequestsExceeded"].GetDBValue(false),
                                                    dr["globalMinuteRequestsExceeded"].GetDBValue(false),
                                                    dr["matchExists"].GetDBValue(false),
                                                    dr["url"].GetDBValue(string.Empty));

                            sellersToMatch.Add(aSellerToMatch);
                        }

                        return sellersToMatch;
                    }
                    catch (System.Exception ex)
                    {
                        EmailHelper.SendEmail("Error in spAutomatchListSellersReaudit", ex.ToString(), "dev.alerts@mailhost.example", "systems@mailhost.example", "mailserver.example");
                        return null;
                    }
                }
            }
        }
        /// <summary>
        /// Same as ListPotentialSellersToMatchReaudit but calls spAutomatchListSellers_v2 and reads
        /// only the five core SellerToMatch values per row.
        /// </summary>
        public List<SellerToMatch> ListPotentialSellersToMatch(int productID, string ipAddress, string processID)
        {
            using (SqlConnection sqlConn = new SqlConnection(dbConnectionStringWeldemexDev))
            {
                sqlConn.Open();

                using (SqlCommand cmd = new SqlCommand(@"CrawlerStats.dbo.spAutomatchListSellers_v2", sqlConn))
                {
                    try
                    {
                        cmd.CommandTimeout = COMMAND_TIMEOUT;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("productID", productID);
                        cmd.Parameters.AddWithValue("ipAddress", ipAddress);
                        cmd.Parameters.AddWithValue("processID", processID);

                        SqlDataReader dr = cmd.ExecuteReader();
                        List<SellerToMatch> sellersToMatch = new List<SellerToMatch>();

                        while (dr.Read())
                        {
                            var aSellerToMatch = new SellerToMatch(dr["sellerID"].GetDBValue(-1),
                                                    dr["ipHourRequestsExceeded"].GetDBValue(false),
                                                    dr["ipMinuteRequestsExceeded"].GetDBValue(false),
                                                    dr["globalHourRequestsExceeded"].GetDBValue(false),
                                                    dr["globalMinuteRequestsExceeded"].GetDBValue(false));

                            sellersToMatch.Add(aSellerToMatch);
                        }

                        return sellersToMatch;
                    }
                    catch (System.Exception ex)
                    {
                        EmailHelper.SendEmail("Error in spAutomatchListSellers_v2", ex.ToString(), "dev.alerts@mailhost.example", "systems@mailhost.example", "mailserver.example");
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Pushes a product and seller back onto the auto-match queue at Highest priority. An
        /// execution failure sends an alert email and is not rethrown, while an Open failure
        /// propagates.
        /// </summary>
        public void RequeueAutomatchProductAndSeller(int productID, int sellerID)
        {
            using (SqlConnection sqlConn = new SqlConnection(dbConnectionStringWeldemexDev))
            {
                sqlConn.Open();

                using (SqlCommand cmd = new SqlCommand(@"CrawlerStats.dbo.spAutomatchQueuePush", sqlConn))
                {
                    try
                    {
                        cmd.CommandTimeout = COMMAND_TIMEOUT;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("productID", productID);
                        cmd.Parameters.AddWithValue("sellerID", sellerID);
                        cmd.Parameters.AddWithValue("queuePriority", AutomatchQueuePriority.Highest);
                        cmd.ExecuteNonQuery();
                    }
                    catch (System.Exception ex)
                    {
                        EmailHelper.SendEmail("Error in spAutomatchQueuePush", ex.ToString(), "dev.alerts@mailhost.example", "systems@mailhost.example", "mailserver.example");
                    }
                }
            }
        }

        /// <summary>
        /// Convenience overload that discards the parse definition timestamp; crawlerType stays the
        /// last argument in both overloads.
        /// </summary>
        public int GetIPUCheckCode(string ipAddress, string processID, int sellerID, long productMatchID, int updateThresholdMinutes, string crawlerType)
        {
            DateTime dummy;
            return GetIPUCheckCode(ipAddress, processID, sellerID, productMatchID, updateThresholdMinutes, out dummy, crawlerType);
        }

        /// <summary>
        /// Returns the procedure's IPU check code, converted by GetDBValue with default 0, and
        /// supplies the parse definition timestamp through the output parameter. Errors from Open
        /// or execution propagate.
        /// </summary>
        public int GetIPUCheckCode(string ipAddress, string processID, int sellerID, long productMatchID, int updateThresholdMinutes, out DateTime parseDefinitionLastUpdated, string crawlerType)
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringCrawlerStats);

            SqlCommand sqlCmd = new SqlCommand();
            // Assigned first because C# requires every out parameter to be set before a normal
            // return.
            parseDefinitionLastUpdated = DateTime.MinValue;
            int ipuCheckCode = 0;

            try
            {
                sqlConn.Open();

                sqlCmd.CommandTimeout = COMMAND_TIMEOUT;
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.Connection = sqlConn;
                sqlCmd.CommandText = @"CrawlerStats.dbo.spIPUCheckIsValid";
                sqlCmd.Parameters.AddWithValue("@ipAddress", ipAddress);
                sqlCmd.Parameters.AddWithValue("@processID", processID);
                sqlCmd.Parameters.AddWithValue("@sellerID", sellerID);
                sqlCmd.Parameters.AddWithValue("@productMatchID", productMatchID);
                sqlCmd.Parameters.AddWithValue("@updateThresholdMinutes", updateThresholdMinutes);
                sqlCmd.Parameters.AddWithValue("@crawlerType", crawlerType);

                SqlParameter outputParam = new SqlParameter();
                outputParam.ParameterName = "@parseDefinitionLastUpdated";
                outputParam.Direction = ParameterDirection.Output;
                // A DateTime output parameter. Its value is available once ExecuteScalar returns,
                // because that call finishes reading the results.
                outputParam.DbType = DbType.DateTime;
                sqlCmd.Parameters.Add(outputParam);

                ipuCheckCode = sqlCmd.ExecuteScalar().GetDBValue(0);

                try
                {
                    // A NULL output arrives as DBNull, which Convert.ToDateTime rejects; the catch
                    // then substitutes a fixed, hard-coded fallback date rather than
                    // DateTime.MinValue.
                    parseDefinitionLastUpdated = Convert.ToDateTime(sqlCmd.Parameters["@parseDefinitionLastUpdated"].Value);
                }
                catch
                {
                    parseDefinitionLastUpdated = DateTime.Parse("2/1/2014");
                }
            }
            finally
            {
                sqlConn.Close();
            }

            return ipuCheckCode;

        }

        /// <summary>
        /// Deletes every tracker row for the product match with an inline statement. The ID arrives
        /// as a string, so the parameter is sent as nvarchar and compared with the column under SQL
        /// Server's conversion rules.
        /// </summary>
        public void RemoveProductMatchIDFromScheduledProductUpdateTracker(string productMatchID)
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringWeldemexDev);

            SqlCommand cmd = new SqlCommand();

            try
            {
                sqlConn.Open();

                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.CommandType = CommandType.Text;
                cmd.Connection = sqlConn;
                cmd.CommandText = "DELETE FROM Weldemex_dev.dbo.ScheduledProductUpdateTracker WHERE productMatchID = @productMatchID";
                cmd.Parameters.AddWithValue("@productMatchID", productMatchID);

                cmd.ExecuteNonQuery();
            }
            finally
            {
                sqlConn.Close();
            }
        }

        /// <summary>
        /// Pops a batch of price update requests and formats each row as "sellerURL^PDLU=fileTime",
        /// where fileTime is the parse definitions' last-update time as a UTC Windows file time. An
        /// empty batch returns a list holding the single string "0", so callers always receive at
        /// least one element.
        /// </summary>
        public List<string> PopNextPriceUpdateRequestBatch(string ipAddress, string processID)
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringCrawlerStats);

            SqlCommand cmd = new SqlCommand();

            DataTable rTable = new DataTable();
            DateTime parseDefinitionsLastUpdated = DateTime.MaxValue;
            List<string> updateRequestsList = new List<string>();

            try
            {
                sqlConn.Open();
                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Connection = sqlConn;
                cmd.CommandText = @"CrawlerStats.dbo.[spCrawlerQueuePricePopAndLogBatch]";
                cmd.Parameters.AddWithValue("@ipAddress", ipAddress);
                cmd.Parameters.AddWithValue("@processID", processID);

                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(rTable);
                DataView dv = rTable.DefaultView;

                if (dv.Count == 0)
                {
                    // Marks an empty queue; the loop below adds nothing in that case.
                    updateRequestsList.Add("0");
                }

                for (int dvc = 0; dvc < dv.Count; dvc++)
                {
                    parseDefinitionsLastUpdated = dv[dvc]["parseDefinitionsLastUpdated"].GetDBValue(DateTime.MaxValue);
                    // For example, a row with sellerURL "u" whose date converts to
                    // DateTime.MaxValue yields "u^PDLU=2650467743999999999". GetDBValue's default
                    // "0" for the URL gives a line starting "0^". ToFileTimeUtc throws for times
                    // before the file-time epoch, and that exception propagates after the
                    // connection closes.
                    updateRequestsList.Add(string.Format("{0}^PDLU={1}", dv[dvc]["sellerURL"].GetDBValue("0"), parseDefinitionsLastUpdated.ToFileTimeUtc()));
                }
            }
            finally
            {
                sqlConn.Close();
            }

            return updateRequestsList;

        }

        /// <summary>
        /// Inserts one message into the CrawlerStats price queue. Errors propagate after the
        /// connection closes.
        /// </summary>
        public void AddMessageToPriceRequestDBQueue(int sellerID, int productID, int productMatchID, string sellerURL, string payload, int queuePriority, int updateThresholdMins, string messageLabel)
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringCrawlerStats);

            SqlCommand cmd = new SqlCommand();

            try
            {
                sqlConn.Open();

                cmd.CommandTimeout = COMMAND_TIMEOUT;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Connection = sqlConn;
                cmd.CommandText = @"CrawlerStats.dbo.[spCrawlerQueuePriceInsert]";
                cmd.Parameters.AddWithValue("@sellerID", sellerID);
                cmd.Parameters.AddWithValue("@productID", productID);
                cmd.Parameters.AddWithValue("@productMatchID", productMatchID);
                cmd.Parameters.AddWithValue("@sellerURL", sellerURL);
                cmd.Parameters.AddWithValue("@payload", payload);
                cmd.Parameters.AddWithValue("@queuePriority", queuePriority);
                cmd.Parameters.AddWithValue("@updateThresholdMins", updateThresholdMins);
                // Labels longer than 50 characters are cut to their first 49, so 60 characters
                // become 49 while exactly 50 stays 50. A null label throws NullReferenceException
                // here, after the connection is open, and nothing is inserted.
                if (messageLabel.Length > 50)
                {
                    messageLabel = messageLabel.Substring(0, 49);
                }
                cmd.Parameters.AddWithValue("@label", messageLabel);

                cmd.ExecuteNonQuery();
            }
            finally
            {
                sqlConn.Close();
            }
        }


        /// <summary>
        /// Returns every result set of the SiteSpy regex matrix procedure as a DataSet, or null if
        /// Fill fails. Open is outside the try, so connection failures propagate, and no
        /// CommandTimeout is set, so the 30-second default applies.
        /// </summary>
        public DataSet GetRegularExpressionsBySellerID(int sellerID)
        {
            using (SqlConnection sqlConn = new SqlConnection(dbConnectionStringWeldemexDev))
            {
                sqlConn.Open();

                using (SqlCommand cmd = new SqlCommand(@"SiteSpy.dbo.spSiteSpyRegExRetailerMatrixList", sqlConn))
                {
                    SqlDataAdapter da = new SqlDataAdapter();
                    DataSet regExDS = new DataSet();

                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@retailerID", sellerID);
                    da.SelectCommand = cmd;

                    try
                    {
                        da.Fill(regExDS);
                        return regExDS;
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Runs caller-supplied text on the Avalon connection with a caller-supplied timeout in
        /// seconds, where 0 means no limit, and returns the first result set. Errors from Open or
        /// Fill propagate.
        /// </summary>
        public DataTable ExecuteCommand(string commandText, int commandTimeout)
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon);

            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable rTable = new DataTable();

            try
            {
                cmd.CommandTimeout = commandTimeout;
                // Text starting with "sp" in any letter case runs as a stored procedure name;
                // anything else runs as SQL text. So "spVendorList" and "SPVendorList" run as
                // procedures, while "select 1" and "exec spX" run as text. Text shorter than two
                // characters makes Substring throw ArgumentOutOfRangeException, and null throws
                // NullReferenceException, both before the connection opens.
                if (commandText.Substring(0, 2).ToLower() == "sp")
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                }
                else
                {
                    cmd.CommandType = CommandType.Text;
                }

                cmd.Connection = sqlConn;
                cmd.CommandText = commandText;

                sqlConn.Open();

                da.SelectCommand = cmd;
                da.Fill(rTable);
            }
            finally
            {
                try
                {
                    sqlConn.Close();
                }
                catch { }
            }

            return rTable;

        }

        /// <summary>
        /// Same "sp" dispatch as ExecuteCommand, but returns the first column of the first row as a
        /// string, converted by GetDBValue with string.Empty as its default argument.
        /// </summary>
        public string ExecuteScaler(string commandText, int commandTimeout)
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon);

            SqlCommand cmd = new SqlCommand();

            string result = string.Empty;

            try
            {
                cmd.CommandTimeout = commandTimeout;
                if (commandText.Substring(0, 2).ToLower() == "sp")
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                }
                else
                {
                    cmd.CommandType = CommandType.Text;
                }

                cmd.Connection = sqlConn;
                cmd.CommandText = commandText;

                sqlConn.Open();

                result = cmd.ExecuteScalar().GetDBValue(string.Empty);

            }
            finally
            {
                try
                {
                    sqlConn.Close();
                }
                catch { }
            }

            return result;
        }


        /// <summary>
        /// Same dispatch, returning the scalar as an int: 42 gives 42, while null, text that is not
        /// an integer (such as 3.5) or a value out of Int32 range gives -1. A genuine -1 result
        /// looks the same as these cases to the caller.
        /// </summary>
        public int ExecuteScalerInt(string commandText, int commandTimeout)
        {
            SqlConnection sqlConn = new SqlConnection(dbConnectionStringAvalon);

            SqlCommand cmd = new SqlCommand();
            int result = -1;

            try
            {
                cmd.CommandTimeout = commandTimeout;
                if (commandText.Substring(0, 2).ToLower() == "sp")
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                }
                else
                {
                    cmd.CommandType = CommandType.Text;
                }

                cmd.Connection = sqlConn;
                cmd.CommandText = commandText;

                sqlConn.Open();

                try
                {
                    // Execution errors also become -1 here, because ExecuteScalar runs inside this
                    // inner try; an Open failure happens before it and propagates.
                    result = Int32.Parse(cmd.ExecuteScalar().ToString());
                }
                catch
                {
                    result = -1;
                }

            }
            finally
            {
                try
                {
                    sqlConn.Close();
                }
                catch { }
            }

            return result;
        }

        /// <summary>
        /// Ensures the user has a row in ParseDefinitionAuthorLevel, inserting one with
        /// AuthoringLevel 1 only when none exists, so an existing row keeps its level. It connects
        /// through the dbConnectionString app setting rather than any of the fields above; a
        /// missing setting makes ToString throw NullReferenceException.
        /// </summary>
        public void CheckIfUserIsInAuthoringApprovalTable(string userName)
        {
            using (SqlConnection dbConnection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbConnectionString"].ToString()))
            {
                using (SqlCommand cmd = dbConnection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // The existence check and the insert are sent together as one batch in a
                    // single round trip.
                    cmd.CommandText = @"IF NOT EXISTS (
                                                Select 1 
                                                From dbo.ParseDefinitionAuthorLevel (NOLOCK) 
                                                where Username = @username
                                            )
                                            Insert INTO dbo.ParseDefinitionAuthorLevel (UserName, AuthoringLevel)
                                            Values (@username, 1);";
                    cmd.Parameters.AddWithValue("@username", userName);

                    dbConnection.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
