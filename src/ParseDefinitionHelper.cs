/*
 * Loads and saves parse definitions and seller regular-expression rows in SQL Server, mapping
 * DataTable rows into ParseDefinition, ParseDefinitionRecord, ParseDefinitionLogicRecord and
 * SellerRegularExpression objects. Reads go through the DbHelper field. GetParseDefinition fetches
 * the header row. ConstructParseDefinitionObject then fetches and maps that definition's item
 * rows, and the logic rows are attached last. SaveParseDefinition writes the header, items and
 * logic rows in one transaction and reports failures through the shared ErrorManager rather than
 * by throwing. SellerRegularExpressionUpsert instead lets its exceptions reach the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using WeldeMex.WelleRix.Types;
using WeldeMex.WelleRix.Lib;

namespace WeldeMex.WelleRix
{
    public class ParseDefinitionHelper
    {

        /// <summary>
        /// Used both by DbHelper and for the connections this class opens itself in
        /// SaveParseDefinition and SellerRegularExpressionUpsert.
        /// </summary>
        private string dbConnectionString;
        /// <summary>
        /// Error sink shared with DbHelper; SaveParseDefinition checks it with HasErrors after each
        /// step and adds its own caught exceptions to it.
        /// </summary>
        private ErrorManager errorManager;
        /// <summary>
        /// Serves all the read methods; SaveParseDefinition builds its own DbHelper instead.
        /// </summary>
        private DbHelper dbHelper;

        /// <summary>
        /// Takes the connection string from configuration, trying three places in order and keeping
        /// the first that yields a value.
        /// </summary>
        public ParseDefinitionHelper()
        {
            try
            {
                // ConnectionStrings returns null for a missing name, so reading ConnectionString
                // throws and control falls through to the first app setting.
                this.dbConnectionString = ConfigurationManager.ConnectionStrings["Avalon"].ConnectionString;
            }
            catch
            {
                try
                {
                    // The throw expression turns a missing key into an exception, so a null never
                    // reaches the field and the next key is tried.
                    this.dbConnectionString = ConfigurationManager.AppSettings["dbConn"] ?? throw new ConfigurationErrorsException();
                }
                catch
                {
                    try
                    {
                        this.dbConnectionString = ConfigurationManager.AppSettings["dbConnectionString"] ?? throw new ConfigurationErrorsException();
                    }
                    catch
                    {
                        // Reached only when all three sources are missing, although the message
                        // names only the two app-setting keys.
                        throw new Exception("Could not find dbConn or dbConnectionString in config file.");
                    }
                }

            }

            // This instance creates and owns its ErrorManager, and the same field is handed to
            // DbHelper.
            this.errorManager = new ErrorManager();
            this.dbHelper = new DbHelper(this.dbConnectionString, ref this.errorManager);
        }

        /// <summary>
        /// Keeps the caller's ErrorManager object, so errors this class records are visible on the
        /// caller's manager.
        /// </summary>
        public ParseDefinitionHelper(string dbConnString, ref ErrorManager em)
        {
            this.dbConnectionString = dbConnString;
            this.errorManager = em;
            this.dbHelper = new DbHelper(this.dbConnectionString, ref this.errorManager);
        }
        /// <summary>
        /// Writes the header, its item records and its logic records inside one transaction; a
        /// failure rolls everything back and is recorded on errorManager instead of thrown, so
        /// callers must check HasErrors afterwards.
        /// </summary>
        public void SaveParseDefinition(ParseDefinition p)
        {
            SqlConnection cn = new SqlConnection(this.dbConnectionString);
            SqlTransaction tran = null;
            try
            {
                cn.Open();
                // Every save below receives this connection and transaction by ref, so all rows
                // commit or roll back together.
                tran = cn.BeginTransaction();

                //save the record.
                DbHelper dbHelper = new DbHelper(this.dbConnectionString, ref this.errorManager);
                // The returned Guid is the header's key and is passed to every item and logic row
                // as their parent id.
                Guid id = dbHelper.SaveParseDefinitionRecord(p.ParseDefinitionID, p.ParseDefinitionName, p.RetailerID, p.Rank, p.Genre, p.CurrentUser, ref cn, ref tran);

                // Errors recorded on the ErrorManager don't stop the method by themselves, so each
                // step checks HasErrors and throws to reach the rollback in the catch block.
                if (this.errorManager.HasErrors())
                {
                    throw new Exception("error while saving Parse Definition.");
                }

                //save the record items.
                foreach (ParseDefinitionRecord r in p.ParseDefinitionRecords)
                {
                    dbHelper.SaveParseDefinitionItemRecord(r, id, ref cn, ref tran);
                    if (this.errorManager.HasErrors())
                    {
                        throw new Exception("Error while saving Parse Definition Record");
                    }
                }
                if (this.errorManager.HasErrors())
                {
                    throw new Exception("Error while saving parse records.");
                }


                //save the logic records.
                if (p.ParseDefinitionLogicRecords != null)
                {
                    // Logic records are optional and a null array skips this step; errors are
                    // checked once after the loop, so a failing logic row does not prevent later
                    // ones from being attempted.
                    foreach (ParseDefinitionLogicRecord l in p.ParseDefinitionLogicRecords)
                    {
                        dbHelper.SaveParseDefinitionLogicRecord(l, id, ref cn, ref tran);
                    }
                }
                if (this.errorManager.HasErrors())
                {
                    throw new Exception("Error while saving ParseDefinitionLogicRecord.");
                }

                // Reached only when no check above found an error on the shared manager.
                tran.Commit();
            }
            catch (Exception e)
            {
                // The exception is recorded, not rethrown.
                this.errorManager.AddSystemError(e);

                try
                {
                    // If Open or BeginTransaction failed, tran is still null, so Rollback throws a
                    // NullReferenceException that is recorded as a second error.
                    tran.Rollback();
                }
                catch (Exception e2)
                {
                    this.errorManager.AddSystemError(e2);
                }
            }
            finally
            {
                // Runs on both paths, so the connection is released whether or not the commit
                // happened.
                cn.Close();
            }
        }


        /// <summary>
        /// Builds a complete definition: header fields and item records come from
        /// ConstructParseDefinitionObject, and logic records are attached afterwards.
        /// </summary>
        public ParseDefinition GetParseDefinition(Guid parseDefinitionID)
        {
            // get the definition record
            DataTable definitions = this.dbHelper.GetParseDefinition(parseDefinitionID);
            ParseDefinition d = null;

            // d stays null when no header row matches the id.
            if (definitions.Rows.Count > 0)
            {
                d = ConstructParseDefinitionObject(definitions.Rows[0]);
            }

            //get the definition logic records
            DataTable logicRecords = this.dbHelper.GetParseDefinitionLogicRecords(parseDefinitionID);
            // ParseDefinitionLogicRecords is left unassigned when the logic query returns no rows.
            if (logicRecords.Rows.Count > 0)
            {
                d.ParseDefinitionLogicRecords = ConstructParseDefinitionLogicObjects(logicRecords);
            }

            return d;
        }

        /// <summary>
        /// Maps each logic row, in table order, to a ParseDefinitionLogicRecord; an empty table
        /// yields an empty array.
        /// </summary>
        public ParseDefinitionLogicRecord[] ConstructParseDefinitionLogicObjects(DataTable dt)
        {
            ArrayList records = new ArrayList();
            ParseDefinitionLogicRecord r;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                r = new ParseDefinitionLogicRecord();

                // These three columns must parse: a DBNull becomes an empty string, which makes
                // int.Parse or bool.Parse throw and ends the whole mapping.
                r.SequenceID = int.Parse(dt.Rows[i]["sequenceID"].ToString());
                r.PreProcess = bool.Parse(dt.Rows[i]["preProcess"].ToString());
                r.ParseDefinitionLogicRecordID = int.Parse(dt.Rows[i]["parseLogicItemID"].ToString());
                // The catch fires only when the column is missing from the table, because a DBNull
                // value already gives an empty string from ToString.
                try { r.LogicA = dt.Rows[i]["logicA"].ToString(); } catch { r.LogicA = ""; }
                try { r.LogicB = dt.Rows[i]["logicB"].ToString(); }catch { r.LogicB = "";}
                try { r.LogicC = dt.Rows[i]["logicC"].ToString(); } catch { r.LogicC = ""; }
                r._Object = dt.Rows[i]["logicObject"].ToString();
                // Case-insensitive Enum.Parse accepts a member name or a numeric string, so a
                // stored "2" maps to the value 2.
                r.ParseCompareType = (CompareOperatorTypes)Enum.Parse(typeof(CompareOperatorTypes), dt.Rows[i]["ParseCompareTypeID"].ToString(), true);

                records.Add(r);
            }

            // ToArray with the element type builds a typed array, which this cast needs; a plain
            // ToArray would give object[] and the cast would fail.
            return (ParseDefinitionLogicRecord[])records.ToArray(typeof(ParseDefinitionLogicRecord));

        }

        /// <summary>
        /// Maps a header row, then queries that definition's item rows and maps each one, passing
        /// the definition name down to every item.
        /// </summary>
        public ParseDefinition ConstructParseDefinitionObject(DataRow r)
        {
            ParseDefinition d = new ParseDefinition();
            ArrayList rArray = new ArrayList();

            d.ParseDefinitionID = new Guid(r["parseDefinitionID"].ToString());
            d.ParseDefinitionName = r["parseDefinitionName"].ToString();
            d.RetailerID = int.Parse(r["retailerID"].ToString());
            d.Rank = int.Parse(r["rank"].ToString());
            // genreTypeID is parsed case-insensitively as either a name or a number.
            d.Genre = (GenreTypes)Enum.Parse(typeof(GenreTypes), r["genreTypeID"].ToString(), true);

            // Unparsable or null dates are ignored, leaving DateCreated and DateModified at their
            // ParseDefinition defaults.
            try { d.DateCreated = DateTime.Parse(r["dateEntered"].ToString()); } catch { }
            try { d.DateModified = DateTime.Parse(r["dateModified"].ToString()); } catch { }

            DataTable dt = new DataTable();
            dt = this.dbHelper.GetParseDefinitionRecords(new Guid(r["parseDefinitionID"].ToString()));

            ParseDefinitionRecord subR;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                subR = new ParseDefinitionRecord();
                subR = ConstructParseDefinitionRecordObject(dt.Rows[i], d.ParseDefinitionName);
                rArray.Add(subR);
            }


            // Zero item rows give an empty array, not null.
            d.ParseDefinitionRecords = (ParseDefinitionRecord[])rArray.ToArray(typeof(ParseDefinitionRecord));

            return d;
        }

        /// <summary>
        /// Maps one item row; every required column goes through int.Parse or bool.Parse, so a
        /// DBNull or bad value in any of them throws and aborts the whole load.
        /// </summary>
        public ParseDefinitionRecord ConstructParseDefinitionRecordObject(DataRow r, string parseDefinitionName)
        {
            ParseDefinitionRecord d = new ParseDefinitionRecord();

            d.ParseDefinitionName = parseDefinitionName;
            // Casting an int to an enum type accepts any value, including one with no named
            // member.
            d.ParseDefinitionField = (ParseDefinitionFieldTypes)int.Parse(r["FieldTypeID"].ToString());
            d.SequenceID = int.Parse(r["SequenceID"].ToString());
            d.ParseDefinitionItemID = int.Parse(r["ParseDefinitionItemID"].ToString());
            d.ParseDefinitionID = new Guid(r["ParseDefinitionID"].ToString());
            d.FieldEnrollment = (FieldEnrollmentTypes)int.Parse(r["EnrollmentTypeID"].ToString());
            d.BeginText = r["BeginText"].ToString();
            d.BeginTextPad = int.Parse(r["BeginTextPad"].ToString());
            d.EndText = r["EndText"].ToString();
            d.EndTextPad = int.Parse(r["EndTextPad"].ToString());
            d.BeginLocationBoundaryText = r["BeginBoundaryText"].ToString();
            d.BeginLocationBoundary = int.Parse(r["BeginBoundary"].ToString());
            d.EndLocationBoundaryText = r["EndBoundaryText"].ToString();
            d.EndLocationBoundary = int.Parse(r["EndBoundary"].ToString());
            d.RegularExpression = r["RegularExpression"].ToString();
            d.PrependText = r["PrePendText"].ToString();
            d.AppendText = r["AppendText"].ToString();
            d.FindText1 = r["FindText1"].ToString();
            d.ReplaceText1 = r["ReplaceText1"].ToString();
            d.FindText2 = r["FindText2"].ToString();
            d.ReplaceText2 = r["ReplaceText2"].ToString();
            d.FindText3 = r["FindText3"].ToString();
            d.ReplaceText3 = r["ReplaceText3"].ToString();
            d.FindText4 = r["FindText4"].ToString();
            d.ReplaceText4 = r["ReplaceText4"].ToString();
            d.FindText5 = r["FindText5"].ToString();
            d.ReplaceText5 = r["ReplaceText5"].ToString();
            d.OverrideText = r["OverRideText"].ToString();
            // bool.Parse accepts only "True" or "False" in any case, which is what ToString yields
            // for a bit column.
            d.RetrieveURLAndAppendData = bool.Parse(r["RetrieveURL"].ToString());
            d.NotExists = bool.Parse(r["NotExists"].ToString());
            d.Exists = bool.Parse(r["Exists"].ToString());
            d.IgnoreCase = bool.Parse(r["IgnoreCase"].ToString());
            d.RemoveHTMLTags = bool.Parse(r["RemoveHTMLTags"].ToString());
            d.RemoveWhiteSpace = bool.Parse(r["RemoveWhiteSpace"].ToString());
            d.TranslateHTMLEncoding = bool.Parse(r["TranslateHTMLEncoding"].ToString());
            d.RemoveNumbers = bool.Parse(r["RemoveNumbers"].ToString());
            d.RemoveCharacters = bool.Parse(r["RemoveCharacters"].ToString());
            d.ValidateNumericData = bool.Parse(r["ValidateNumericData"].ToString());
            d.ValidateCharacterData = bool.Parse(r["ValidateCharacterData"].ToString());
            d.ValidateDate = bool.Parse(r["ValidateDate"].ToString());
            d.ValidateURL = bool.Parse(r["ValidateURL"].ToString());
            d.ValidateNoHTMLTags = bool.Parse(r["ValidateNoHTMLTags"].ToString());
            d.ConvertCurrency = bool.Parse(r["ConvertCurrency"].ToString());
            d.MinimumLength = int.Parse(r["MinimumLength"].ToString());
            d.MaximumLength = int.Parse(r["MaximumLength"].ToString());
            d.MinimumValue = int.Parse(r["MinimumValue"].ToString());
            d.MaximumValue = int.Parse(r["MaximumValue"].ToString());
            d.ContentSourceID = int.Parse(r["contentSource"].ToString());
            d.ContentDestinationID = int.Parse(r["contentDestination"].ToString());
            
            // These four columns are optional. productAttributeTypeID falls back to -1 when
            // missing or null, because DBNull gives "" and int.Parse rejects it. The text fields
            // fall back to empty only when the column is absent.
            try { d.ProductAttributeTypeID = int.Parse(r["productAttributeTypeID"].ToString()); }
            catch { d.ProductAttributeTypeID = -1; }

            try { d.Notes = r["notes"].ToString().Trim(); }
            catch { d.Notes = string.Empty; }

            try { d.StartMarker = r["startMarker"].ToString(); }
            catch { d.StartMarker = string.Empty; }

            try { d.EndMarker = r["endMarker"].ToString(); }
            catch { d.EndMarker = string.Empty; }

            // Called last, after every field has been assigned.
            d.CalculateState();


            return d;
        }

        /// <summary>
        /// Fetches a retailer's definition ids, then loads each one fully through
        /// GetParseDefinition, which makes three more DbHelper calls per definition; n definitions
        /// take 1 + 3n calls, so 4 take 13.
        /// </summary>
        public ParseDefinition[] LoadParseDefinitionsForRetailer(int retailerID)
        {
            List<ParseDefinition> definitions = new List<ParseDefinition>();
            ParseDefinition d;

            DataTable dt = this.dbHelper.GetAllParseDefinitionsByRetailer(retailerID);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    d = GetParseDefinition(new Guid(dt.Rows[i]["parseDefinitionID"].ToString()));
                    definitions.Add(d);
                }
            }

            // A retailer with no definitions gets an empty array.
            return definitions.ToArray();
        }


        /// <summary>
        /// Runs the seller list procedure for one seller and maps each row to a
        /// SellerRegularExpression, using defaults for optional columns.
        /// </summary>
        public List<SellerRegularExpression> LoadSellerRegularExpressions(int sellerID)
        {

            DataView dv = new DataView();
            // sellerID is an int, so the formatted text carries only its digits.
            dv = this.dbHelper.ExecuteCommand(string.Format("WeldeMex_dev.dbo.spSellerRegularExpressionList {0}", sellerID), 90).DefaultView;

            List<SellerRegularExpression> l = new List<SellerRegularExpression>();

            SellerRegularExpression s;
            for (int i = 0; i < dv.Count; i++)
            {
                s = new SellerRegularExpression();

                // RegExID, RegEx, SellerID, RegExTypeID, RegExTypeName and DateEntered have no
                // fallback; a missing column or unparsable value throws out of the method.
                s.RegExID = int.Parse(dv[i]["SiteSpyRegExRetailerMatrixID"].ToString());

                try
                {
                    // For string columns the catch handles only an absent column; a DBNull value
                    // gives an empty string without throwing.
                    s.RegExName = dv[i]["RegExName"].ToString();
                }
                catch
                {
                    s.RegExName = string.Empty;
                }

                s.RegEx = dv[i]["regEx"].ToString().Trim();
                s.SellerID = int.Parse(dv[i]["RetailerID"].ToString());

                try
                {
                    s.PrependText = dv[i]["PrePendText"].ToString();
                }
                catch
                {
                    s.PrependText = string.Empty;
                }

                try
                {
                    s.AppendText = dv[i]["AppendText"].ToString();
                }
                catch
                {
                    s.AppendText = string.Empty;
                }

                s.RegExTypeID = int.Parse(dv[i]["RegExTypeID"].ToString());
                s.RegExTypeName = dv[i]["regExTypeName"].ToString();

                try
                {
                    s.BeginLocationRegEx = dv[i]["BeginLocationRegEx"].ToString();
                }
                catch
                {
                    s.BeginLocationRegEx = string.Empty;
                }

                try
                {
                    s.EndLocationRegEx = dv[i]["EndLocationRegEx"].ToString();
                }
                catch
                {
                    s.EndLocationRegEx = string.Empty;
                }

                try
                {
                    // For flag columns a DBNull also lands in the catch, since bool.Parse rejects
                    // the empty string, so a null flag reads as false.
                    s.UrlDecodePreProcess = bool.Parse(dv[i]["URLDecodePreProcess"].ToString());
                }
                catch
                {
                    s.UrlDecodePreProcess = false;
                }

                try
                {
                    s.UrlDecodePostProcess = bool.Parse(dv[i]["URLDecodePostProcess"].ToString());
                }
                catch
                {
                    s.UrlDecodePostProcess = false;
                }

                try
                {
                    s.HtmlDecodeURL = bool.Parse(dv[i]["HTMLDecodeURL"].ToString());
                } 
                catch
                {
                    s.HtmlDecodeURL = false;
                }

                s.DateEntered = DateTime.Parse(dv[i]["dateEntered"].ToString());

                try
                {
                    s.DateModified = DateTime.Parse(dv[i]["dateModified"].ToString());
                }
                catch
                {
                    // "1/1/1901" means 1 January in both month-first and day-first cultures, so
                    // the current culture does not change the fallback.
                    s.DateModified = DateTime.Parse("1/1/1901");
                }

                try
                {
                    s.EnteredBy = dv[i]["EnteredBy"].ToString();
                }
                catch
                {
                    // "not recorded" is used only when the column is absent; a null value still
                    // yields an empty string.
                    s.EnteredBy = "not recorded";
                }

                try
                {
                    s.LastModifiedBy = dv[i]["LastModifiedBy"].ToString();
                }
                catch
                {
                    s.LastModifiedBy = "not recorded";
                }

                try
                {
                    s.UrlEncodePreProcess = bool.Parse(dv[i]["URLEncodePreProcess"].ToString());
                }
                catch
                {
                    s.UrlEncodePreProcess = false;
                }

                try
                {
                    s.UrlEncodePostProcess = bool.Parse(dv[i]["URLEncodePostProcess"].ToString());
                }
                catch
                {
                    s.UrlEncodePostProcess = false;
                }

                l.Add(s);
            }

            return l;
        }

        /// <summary>
        /// Sends all seventeen values to the update procedure in one call; unlike
        /// SaveParseDefinition, any exception reaches the caller and nothing is recorded on
        /// errorManager.
        /// </summary>
        public void SellerRegularExpressionUpsert(int id, string regExName, string regExValue, string prependText, string appendText, string beginLocationRegEx, string endLocationRegEx, 
            string notes, int sellerID, int regExtypeID, bool recordStatus, bool urlEncodePreProcess, bool urlEncodePostProcess, 
            bool urlDecodePreProcess, bool urlDecodePostProcess, bool htmlDecodeURL, string modifiedBy)
        {
            SqlConnection cn = new SqlConnection(this.dbConnectionString);


            try
            {
                cn.Open();

                SqlCommand cmd = new SqlCommand();

                cmd.Connection = cn;
                cmd.CommandText = "SiteSpy.dbo.spSiteSpyRegExRetailerMatrixUpdate_v3";
                cmd.CommandTimeout = 30;
                cmd.CommandType = CommandType.StoredProcedure;


                cmd.Parameters.AddWithValue("@SiteSpyRegExRetailerMatrixID", id);
                cmd.Parameters.AddWithValue("@regExName", regExName);
                cmd.Parameters.AddWithValue("@regExValue", regExValue);
                cmd.Parameters.AddWithValue("@prePendText", prependText);
                cmd.Parameters.AddWithValue("@appendText", appendText);
                cmd.Parameters.AddWithValue("@beginLocationRegEx", beginLocationRegEx);
                cmd.Parameters.AddWithValue("@endLocationRegEx", endLocationRegEx);
                cmd.Parameters.AddWithValue("@notes", notes);
                cmd.Parameters.AddWithValue("@retailerID", sellerID);
                cmd.Parameters.AddWithValue("@regExTypeID", regExtypeID);
                cmd.Parameters.AddWithValue("@recordStatus", recordStatus);
                cmd.Parameters.AddWithValue("@urlEncodePreProcess", urlEncodePreProcess);
                cmd.Parameters.AddWithValue("@urlEncodePostProcess", urlEncodePostProcess);
                cmd.Parameters.AddWithValue("@urlDecodePreProcess", urlDecodePreProcess);
                cmd.Parameters.AddWithValue("@urlDecodePostProcess", urlDecodePostProcess);
                cmd.Parameters.AddWithValue("@htmlDecodeUrl", htmlDecodeURL);
                cmd.Parameters.AddWithValue("@userName", modifiedBy);

                // No result is read back; the finally block closes the connection even when this
                // call throws.
                cmd.ExecuteNonQuery();

            }
            finally
            {
                cn.Close();
            }
        }
    }
}
