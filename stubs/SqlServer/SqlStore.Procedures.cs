/*
 * Stand-in for the SQL Server databases' tables, stored procedures and the inline statements src
 * sends (DbHelper, ParseDefinitionHelper, ProductParseHelperData): each procedure does on the
 * tables what its name says (get, list, insert, update, delete, copy, pop, push, lookup, check).
 * Procedures are found by their last name part, so "CrawlerStats.dbo.[spX]" and "spX" are one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace WeldeMex.Stubs.SqlServer
{
    public sealed partial class SqlStore
    {
        private const string Schema = @"
            Vendor: vendor_id int, vendor_name str, active bit
            ParseDefinition2: ParseDefinitionID guid, ParseDefinitionName str, RetailerID int, UseCount int, Rank int, GenreTypeID int, RecordStatus int, DateEntered datetime, DateModified datetime, enteredBy str, modifiedBy str
            ParseDefinitionItem: ParseDefinitionItemID int identity, ParseDefinitionID guid, SequenceID int, FieldTypeID int, EnrollmentTypeID int, BeginText str, BeginTextPad int, EndText str, EndTextPad int, BeginBoundaryText str, BeginBoundary int, EndBoundaryText str, EndBoundary int, RegularExpression str, PrePendText str, AppendText str, FindText1 str, ReplaceText1 str, FindText2 str, ReplaceText2 str, FindText3 str, ReplaceText3 str, FindText4 str, ReplaceText4 str, FindText5 str, ReplaceText5 str, OverRideText str, RetrieveURL bit, NotExists bit, Exists bit, IgnoreCase bit, RemoveHTMLTags bit, RemoveWhiteSpace bit, TranslateHTMLEncoding bit, RemoveNumbers bit, RemoveCharacters bit, ValidateNumericData bit, ValidateCharacterData bit, ValidateDate bit, ValidateURL bit, ValidateNoHTMLTags bit, ConvertCurrency bit, MinimumLength int, MaximumLength int, MinimumValue int, MaximumValue int, productAttributeTypeID int, notes str, contentSource int, contentDestination int, startMarker str, endMarker str
            ParseLogicItem: parseLogicItemID int identity, parseDefinitionID guid, sequenceID int, preProcess bit, logicA str, logicB str, logicC str, logicObject str, ParseCompareTypeID int
            ParseDefinitionField: FieldTypeID int, FieldTypeName str, SellerID int
            ParseDefinitionFieldType: EnrollmentTypeID int, EnrollmentTypeName str
            ProductAttributeType: productAttributeTypeID int, productAttributeTypeName str
            ParseDefinitionAuthorLevel: UserName str, AuthoringLevel int
            SiteSpyRegExType: RegExTypeID int, regExTypeName str
            SiteSpyRegExRetailerMatrix: SiteSpyRegExRetailerMatrixID int identity, RetailerID int, RegExTypeID int, RegExName str, RegEx str, PrePendText str, AppendText str, BeginLocationRegEx str, EndLocationRegEx str, Notes str, RecordStatus bit, URLEncodePreProcess bit, URLEncodePostProcess bit, URLDecodePreProcess bit, URLDecodePostProcess bit, HTMLDecodeURL bit, dateEntered datetime, dateModified datetime, EnteredBy str, LastModifiedBy str
            ApplicationState: applicationStateName str, applicationStateValue str, dateModified datetime
            RawDataSourceType: rawDataSourceTypeID int, rawDataSourceTypeName str, retailerIDToEmulate int
            CategoryAutoAssign: rawCategory str, sellerID int, categoryID int
            Manufacturer: manufacturerID int identity, manufacturerName str
            GameDeveloper: developerID int identity, developerName str
            GameFormat: gameFormatID int identity, gameFormatName str
            GameFormatAlias: gameFormatID int, alias str, active bit, isPrimary bit
            Product: productID int, manufacturerID int, manufacturerPartNumber str, countryID int, stateID int, lastFullMatchDate datetime, lastRematchDate datetime, stateSixCount tinyint
            ProductMatch: product_match_id int identity, plp_id int, product_condition_id int, vendor_product_id str, vendor_part_number str, vendor_id int, price decimal, retailerShippingEstimate str, url str, urlWithAffiliateCode str, modifiedBy int, active bit, hasMAPSet bit, dateEntered datetime
            ProductMatchDeactivated: productID int, sellerID int, modifiedByType int, server str, dateEntered datetime
            AutoMatchAudit: autoMatchAuditID int identity, productID int, sellerID int, autoMatchAuditTypeID int, dateEntered datetime
            AutoMatchSellerRegEx: sellerID int, regExName str, regEx str
            AutoMatchNoiseToken: token str
            AutoMatchNoiseTokenGame: token str
            AutoMatchSynonym: token str, synonym str
            AutoMatchAdditionalTerm: plpID int, term str
            AutomatchQueue: queueID int identity, productID int, sellerID int, queuePriority int, dateEntered datetime
            SellerLocalStore: sellerID int, storeID str, storeName str, address str, city str, zipcode str
            NearbyZipcode: zipcode str, nearbyZipcode str
            ContentStore: contentStoreID bigint, sellerID int, productID int, dateCollected datetime
            ScreenCaptureStorage: screenCaptureStorageID int, internalPath str, externalPath str, virtualDirectory str
            ScreenCapture: screenCaptureID bigint identity, productID int, sellerID int, productMatchID bigint, imageSourceURL str, physicalFileName str, physicalLocationPathInStorage str, screenCaptureStorageID int, screenCaptureImageFormatID int, screenCaptureTypeID int, dateCollected datetime, masterScreenCaptureID bigint, imageSequenceID int, failed bit
            MapMonitorScreenshotQueue: productMatchID bigint, dateEntered datetime
            MAPMonitorReview: productMatchID bigint, screenCaptureID bigint, reviewStatus str, dateModified datetime
            MapMonitorScreenshotRequiringReview: productMatchID bigint, screenCaptureID bigint, ipuStatus str, dateModified datetime
            ProcessHistory: processID str, ipAddress str, sellerID int, crawlerTypeID int, dateEntered datetime
            CrawlerQueuePrice: queueID bigint identity, sellerID int, productID int, productMatchID int, sellerURL str, payload str, queuePriority int, updateThresholdMins int, label str, dateEntered datetime
            CrawlerRequestLog: ipAddress str, processID str, sellerID int, productMatchID bigint, dateEntered datetime
            SellerCrawlerLimit: sellerID int, ipMinuteLimit int, ipHourLimit int, globalMinuteLimit int, globalHourLimit int
            ScheduledProductUpdateTracker: productMatchID bigint, dateScheduled datetime";

        private const string Throttle = "sellerID int, ipHourRequestsExceeded bit, ipMinuteRequestsExceeded bit, globalHourRequestsExceeded bit, globalMinuteRequestsExceeded bit";

        private Dictionary<string, Func<SqlCall, SqlResult>> statements;

        private void P(string name, Func<SqlCall, SqlResult> body, params string[] positional)
            => procedures.Add(name, new Procedure { Body = body, Positional = positional });

        private static bool Active(Row r, string column = "active") => !(r[column] is bool b) || b;

        private void DefineProcedures()
        {
            // The ParseDefinition2 select below orders names by comparing upper-cased UTF-16 code
            // units (StringComparer.OrdinalIgnoreCase), while SQL Server orders by the column's
            // collation, so the two orders can differ. Here "AB" sorts ahead of "A_B" because '_'
            // (0x5F) comes after 'B' (0x42). Non-binary SQL Server collations rank the underscore
            // ahead of letters, so they return "A_B" first.
            statements = new Dictionary<string, Func<SqlCall, SqlResult>>
            {
                [@"Select ParseDefinitionID, ParseDefinitionName, RetailerID, UseCount, Rank, GenreTypeID, RecordStatus, DateEntered, DateModified, enteredBy, modifiedBy
                   FROM ParseDefinition2 (NOLOCK) WHERE retailerId = @retailerID AND recordStatus = 1 Order by ParseDefinitionName asc, ParseDefinitionID asc"] = c =>
                    Result(Select("ParseDefinition2", Where("ParseDefinition2", "RetailerID", c.Get<int>("@retailerID")).Where(r => Same(r["RecordStatus"], 1))
                        .OrderBy(r => Convert.ToString(r["ParseDefinitionName"]), StringComparer.OrdinalIgnoreCase)
                        .ThenBy(r => r["ParseDefinitionID"], Comparer<object>.Create(CompareGuid)))),
                ["DELETE FROM Weldemex_dev.dbo.ScheduledProductUpdateTracker WHERE productMatchID = @productMatchID"] = c =>
                {
                    foreach (var r in Where("ScheduledProductUpdateTracker", "productMatchID", c.Get<string>("@productMatchID")))
                    {
                        Remove("ScheduledProductUpdateTracker", r);
                    }
                    return Result();
                },
                [@"IF NOT EXISTS ( Select 1 From dbo.ParseDefinitionAuthorLevel (NOLOCK) where Username = @username )
                   Insert INTO dbo.ParseDefinitionAuthorLevel (UserName, AuthoringLevel) Values (@username, 1);"] = c =>
                {
                    if (!Where("ParseDefinitionAuthorLevel", "UserName", c.Get<string>("@username")).Any())
                    {
                        Add("ParseDefinitionAuthorLevel", "UserName", c.Get<string>("@username"), "AuthoringLevel", 1);
                    }
                    return Result();
                },
            };

            // Retailers and reference lists.
            P("spVendorList2", c => Result(Select("Vendor", Rows("Vendor").Where(r => Active(r)).OrderBy(r => r["vendor_id"]))));
            P("spRetailerNameGet", c => Result(Select("Vendor", Where("Vendor", "vendor_id", c.Get<int>("@retailerID")), "vendor_name")));
            P("spParseDefinitionFieldList_v2", c => Result(Select("ParseDefinitionField", Rows("ParseDefinitionField")
                .Where(r => r["SellerID"] is DBNull || Same(r["SellerID"], c.Get<int>("@sellerID"))))));
            P("spParseDefinitionFieldTypeList", c => Result(Select("ParseDefinitionFieldType", Rows("ParseDefinitionFieldType"))));
            P("spProductAttributeTypeList", c => Result(Select("ProductAttributeType", Rows("ProductAttributeType"))));
            P("spRawDataSourceTypeList", c => Result(Select("RawDataSourceType", Rows("RawDataSourceType"))));
            P("spRawDataSourceTypeListRetailerToEmulate", c => Result(Select("RawDataSourceType",
                Where("RawDataSourceType", "rawDataSourceTypeID", c.Get<int>("@rawDataSourceTypeID")), "retailerIDToEmulate")));
            P("spCategoryAutoAssignLookupCategory", c => Result(Select("CategoryAutoAssign", Where("CategoryAutoAssign", "rawCategory", c.Get<string>("@rawCategory"))
                .Where(r => Same(r["sellerID"], c.Get<int>("@sellerID"))), "categoryID")));
            P("spSellerLocalStoreListByNearbyZipcode", c =>
            {
                var zipcodes = Where("NearbyZipcode", "zipcode", c.Get<string>("@zipcode")).Select(r => r["nearbyZipcode"]).Concat(new object[] { c.Get<string>("@zipcode") }).ToList();
                return Result(Select("SellerLocalStore", Rows("SellerLocalStore").Where(r => zipcodes.Any(z => Same(r["zipcode"], z)) && (!c.Has("@sellerID") || Same(r["sellerID"], c.Get<int>("@sellerID"))))));
            });

            // Parse definitions, their records and logic records.
            P("spParseDefinitionUpdate3", c =>
            {
                var row = c.Has("@parseDefinitionID") ? Where("ParseDefinition2", "ParseDefinitionID", c.Get<Guid>("@parseDefinitionID")).FirstOrDefault() : null;
                var user = c.Get<string>("@userName", null);
                row = row ?? Add("ParseDefinition2", "ParseDefinitionID", c.Get("@parseDefinitionID", Guid.NewGuid()), "UseCount", 0, "RecordStatus", 1, "DateEntered", DateTime.Now, "enteredBy", user);
                Set(row, "ParseDefinitionName", c.Get<string>("@parseDefinitionName"));
                Set(row, "RetailerID", c.Get<int>("@retailerID"));
                Set(row, "Rank", c.Get<int>("@rank"));
                Set(row, "GenreTypeID", c.Get<int>("@genreTypeID"));
                Set(row, "DateModified", DateTime.Now);
                Set(row, "modifiedBy", user);
                return Scalar("ParseDefinitionID guid", row["ParseDefinitionID"]);
            });
            P("spParseDefinitionGet", c => Result(Select("ParseDefinition2", Where("ParseDefinition2", "ParseDefinitionID", c.Get<Guid>("@parseDefinitionID")))));
            P("spParseDefinitionListByRetailer", c => Result(Select("ParseDefinition2", Where("ParseDefinition2", "RetailerID", c.Get<int>("@retailerID"))
                .Where(r => Same(r["RecordStatus"], 1)).OrderBy(r => r["Rank"]))));
            P("spParseDefinitionDelete_v2", c =>
            {
                foreach (var r in Where("ParseDefinition2", "ParseDefinitionID", c.Get<Guid>("@parseDefinitionID")))
                {
                    Set(r, "RecordStatus", 0);
                    Set(r, "modifiedBy", c.Get<string>("@userName", null));
                    Set(r, "DateModified", DateTime.Now);
                }
                return Result();
            });
            P("spParseDefinitionCopy", c =>
            {
                var id = c.Get<Guid>("@parseDefinitionID");
                var source = Where("ParseDefinition2", "ParseDefinitionID", id).FirstOrDefault()
                    ?? throw new SqlError(50000, 16, $"Parse definition {id} does not exist.");
                var copy = new Dictionary<string, object>(source, StringComparer.OrdinalIgnoreCase)
                {
                    ["ParseDefinitionID"] = Guid.NewGuid(), ["RetailerID"] = c.Get<int>("@retailerID"), ["ParseDefinitionName"] = c.Get<string>("@parseDefinitionName"),
                    ["UseCount"] = 0, ["RecordStatus"] = 1, ["DateEntered"] = DateTime.Now, ["DateModified"] = DateTime.Now,
                    ["enteredBy"] = c.Get<string>("@username", null), ["modifiedBy"] = c.Get<string>("@username", null),
                };
                Add("ParseDefinition2", copy);
                foreach (var (table, key, parent) in new[] { ("ParseDefinitionItem", "ParseDefinitionItemID", "ParseDefinitionID"), ("ParseLogicItem", "parseLogicItemID", "parseDefinitionID") })
                {
                    foreach (var r in Where(table, parent, id))
                    {
                        var values = new Dictionary<string, object>(r, StringComparer.OrdinalIgnoreCase) { [parent] = copy["ParseDefinitionID"] };
                        values.Remove(key);
                        Add(table, values);
                    }
                }
                return Result();
            });
            P("spParseDefinitionItemList", c => Result(Select("ParseDefinitionItem", Where("ParseDefinitionItem", "ParseDefinitionID", c.Get<Guid>("@parseDefinitionID")).OrderBy(r => r["SequenceID"]))));
            P("spParseDefinitionRecordUpdate2", c =>
            {
                RequireDefinition(c.Get<Guid>("@parseDefinitionID"), "ParseDefinitionItem");
                var row = c.Has("@parseDefinitionItemId") ? Where("ParseDefinitionItem", "ParseDefinitionItemID", c.Get<int>("@parseDefinitionItemId")).FirstOrDefault() : null;
                if (row == null)
                {
                    row = Add("ParseDefinitionItem", Columns("ParseDefinitionItem", c, "ParseDefinitionItemID"));
                }
                else
                {
                    Assign("ParseDefinitionItem", row, c, "ParseDefinitionItemID");
                }
                return new SqlResult { ReturnStatus = (int)row["ParseDefinitionItemID"] };
            });
            P("spParseDefinitionItemDelete", c => Delete("ParseDefinitionItem", "ParseDefinitionItemID", c.Get<int>("@parseDefinitionItemID")));
            P("spParseLogicItemInsert", c =>
            {
                RequireDefinition(c.Get<Guid>("@parseDefinitionID"), "ParseLogicItem");
                var row = c.Has("@parseDefinitionLogicRecordId") ? Where("ParseLogicItem", "parseLogicItemID", c.Get<int>("@parseDefinitionLogicRecordId")).FirstOrDefault() : null;
                if (row == null)
                {
                    Add("ParseLogicItem", Columns("ParseLogicItem", c, "parseLogicItemID"));
                }
                else
                {
                    Assign("ParseLogicItem", row, c, "parseLogicItemID");
                }
                return Result();
            });
            P("spParseLogicItemGet", c => Result(Select("ParseLogicItem", Where("ParseLogicItem", "parseDefinitionID", c.Get<Guid>("@parseDefinitionID")).OrderBy(r => r["sequenceID"]))));
            P("spParseLogicItemDelete", c => Delete("ParseLogicItem", "parseLogicItemID", c.Get<int>("@parseLogicItemID")));

            // Seller regular expressions (SiteSpy).
            P("spSiteSpyRegExRetailerMatrixUpdate_v3", c =>
            {
                var row = Where("SiteSpyRegExRetailerMatrix", "SiteSpyRegExRetailerMatrixID", c.Get("@SiteSpyRegExRetailerMatrixID", 0)).FirstOrDefault()
                    ?? Add("SiteSpyRegExRetailerMatrix", "dateEntered", DateTime.Now, "EnteredBy", c.Get<string>("@userName", null));
                Assign("SiteSpyRegExRetailerMatrix", row, c, "SiteSpyRegExRetailerMatrixID");
                Set(row, "RegEx", c.Get<string>("@regExValue"));
                Set(row, "LastModifiedBy", c.Get<string>("@userName", null));
                Set(row, "dateModified", DateTime.Now);
                return Result();
            });
            P("spSellerRegularExpressionList", c => Result(RegExRows(Where("SiteSpyRegExRetailerMatrix", "RetailerID", c.Get<int>("@sellerID")).Where(r => Active(r, "RecordStatus")))), "@sellerID");
            P("spSiteSpyRegExRetailerMatrixList", c => Result(RegExRows(Where("SiteSpyRegExRetailerMatrix", "RetailerID", c.Get<int>("@retailerID")))));
            P("spSiteSpyRegExListBySiteID", c => Result(RegExRows(Where("SiteSpyRegExRetailerMatrix", "RetailerID", c.Get<int>("@siteID"))
                .Where(r => Active(r, "RecordStatus") && Same(r["RegExTypeID"], c.Get<int>("@regExTypeID"))))));

            // Application state and statistics (Avalon).
            P("spApplicationStateUpdate", c =>
            {
                var name = c.Get<string>("@applicationStateName");
                var row = Where("ApplicationState", "applicationStateName", name).FirstOrDefault() ?? Add("ApplicationState", "applicationStateName", name);
                Set(row, "applicationStateValue", c.Get<string>("@applicationStateValue"));
                Set(row, "dateModified", DateTime.Now);
                return Result(Select("ApplicationState", new[] { row }));
            });
            P("spApplicationStateGet", c => Result(Select("ApplicationState", Where("ApplicationState", "applicationStateName", c.Get<string>("@applicationStateName")))));
            P("spApplicationStateDelete", c => Delete("ApplicationState", "applicationStateName", c.Get<string>("@applicationStateName")));
            P("spApplicationStateReset", c =>
            {
                foreach (var r in Rows("ApplicationState"))
                {
                    Remove("ApplicationState", r);
                }
                return Result();
            });
            P("spAdminAvalonStats", c =>
            {
                var set = SqlResultSet.Of("tableName str, rowCount int");
                foreach (var t in tables.OrderBy(t => t.Key))
                {
                    set.Add(t.Key, t.Value.Rows.Count);
                }
                return Result(set);
            });

            // Products, matches and auto-matching.
            P("spProductMatchInsertAll", c =>
            {
                var values = Columns("ProductMatch", c, "product_match_id");
                values["active"] = true;
                values["dateEntered"] = DateTime.Now;
                c.Set("@product_match_id", Add("ProductMatch", values)["product_match_id"]);
                return Result();
            });
            P("spGetHasMAPSetForPMList", c =>
            {
                var ids = c.Get<string>("@productMatchList").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
                var set = SqlResultSet.Of("productMatchID int, hasMAPSet bit");
                foreach (var r in Rows("ProductMatch").Where(r => ids.Any(id => Same(r["product_match_id"], id))))
                {
                    set.Add(r["product_match_id"], r["hasMAPSet"] is bool b && b);
                }
                return Result(set);
            });
            P("spGetContentStoreIDForPMList", c =>
            {
                var ids = c.Get<string>("@productList").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
                var latest = Where("ContentStore", "sellerID", c.Get<int>("@sellerID")).Where(r => ids.Any(id => Same(r["productID"], id)))
                    .GroupBy(r => r["productID"]).Select(g => g.OrderByDescending(r => r["dateCollected"] as DateTime? ?? DateTime.MinValue).First());
                return Result(Select("ContentStore", latest, "productID", "contentStoreID"));
            });
            P("spProductAutoAddMfgLookup", c => Lookup(c, "Manufacturer", "manufacturerID", "manufacturerName", "@mfgName"));
            P("spProductAutoAddDeveloperLookup", c => Lookup(c, "GameDeveloper", "developerID", "developerName", "@developerName"));
            P("spProductAutoAddGameFormatLookup", c => Lookup(c, "GameFormat", "gameFormatID", "gameFormatName", "@gameFormatName"));
            P("spGameFormatAliasListActiveAndPrimary", c =>
            {
                var set = SqlResultSet.Of("gameFormatID int, alias str, length int");
                foreach (var r in Rows("GameFormatAlias").Where(r => Active(r) && r["isPrimary"] is bool b && b))
                {
                    set.Add(r["gameFormatID"], r["alias"], Convert.ToString(r["alias"]).Length);
                }
                return Result(set);
            });
            P("spAutoMatchSellerRegExList", c => Result(Select("AutoMatchSellerRegEx", Rows("AutoMatchSellerRegEx"))));
            P("spAutoMatchDoesTokenAlreadyExistAsManufacturerPartNumberList", c => Result(Select("Product", Where("Product", "manufacturerPartNumber", c.Get<string>("@token"))
                .Where(r => !Same(r["productID"], c.Get<int>("@productID")) && Same(r["manufacturerID"], c.Get<int>("@manufacturerID")) && Same(r["countryID"], c.Get<int>("@countryID"))))));
            P("spAutoMatchNoiseTokenList", c => Result(Select("AutoMatchNoiseToken", Rows("AutoMatchNoiseToken"))));
            P("spAutoMatchNoiseTokenGameList", c => Result(Select("AutoMatchNoiseTokenGame", Rows("AutoMatchNoiseTokenGame"))));
            P("spAutoMatchSynonymList", c => Result(Select("AutoMatchSynonym", Rows("AutoMatchSynonym"))));
            P("spAutoMatchSynonymListByToken", c => Result(Select("AutoMatchSynonym", Where("AutoMatchSynonym", "token", c.Get<string>("@token")))));
            P("spAutoMatchAdditionalTermForSearchList", c => Result(Select("AutoMatchAdditionalTerm", Where("AutoMatchAdditionalTerm", "plpID", c.Get<int>("@plpID")))));
            P("spAutoMatchAuditDeactivate", c =>
            {
                Add("AutoMatchAudit", "productID", c.Get<int>("@productID"), "sellerID", c.Get<int>("@sellerID"), "autoMatchAuditTypeID", c.Get<int>("@autoMatchAuditTypeID"), "dateEntered", DateTime.Now);
                return Result();
            });
            P("spProductMatchDeactivatedInsert", c =>
            {
                Add("ProductMatchDeactivated", "productID", c.Get<int>("@productID"), "sellerID", c.Get<int>("@sellerID"), "modifiedByType", c.Get<int>("@modifiedByType"),
                    "server", c.Get<string>("@server", null), "dateEntered", DateTime.Now);
                foreach (var r in Matches(c.Get<int>("@productID")).Where(r => Same(r["vendor_id"], c.Get<int>("@sellerID"))))
                {
                    Set(r, "active", false);
                }
                return Result();
            });
            P("spAutomatchQueuePush", c =>
            {
                Add("AutomatchQueue", "productID", c.Get<int>("@productID"), "sellerID", c.Get<int>("@sellerID"), "queuePriority", c.Get<int>("@queuePriority"), "dateEntered", DateTime.Now);
                return Result();
            });
            P("spAutomatchQueuePop", c =>
            {
                var set = SqlResultSet.Of("productID int, sellerID int, stateID int, lastFullMatchDate datetime, lastRematchDate datetime, stateSixCount tinyint");
                var next = Rows("AutomatchQueue").OrderByDescending(r => r["queuePriority"]).ThenBy(r => r["queueID"]).FirstOrDefault();
                if (next != null)
                {
                    Remove("AutomatchQueue", next);
                    var p = Where("Product", "productID", next["productID"]).FirstOrDefault();
                    set.Add(next["productID"], next["sellerID"], p?["stateID"], p?["lastFullMatchDate"], p?["lastRematchDate"], p?["stateSixCount"]);
                }
                return Result(set);
            });
            P("spAutomatchCheckSeller", c => Result(SqlResultSet.Of(Throttle).Add(ThrottleRow(c.Get<int>("@sellerID"), c.Get<string>("@ipAddress", null)))));
            P("spAutomatchListSellers_v2", c => Result(SellersToMatch(c, false)));
            P("spAutomatchListSellersReaudit", c => Result(SellersToMatch(c, true)));

            // Crawler queue, request log and throttling (CrawlerStats).
            P("spProcessHistoryInsert", c =>
            {
                var values = Columns("ProcessHistory", c);
                values["dateEntered"] = DateTime.Now;
                Add("ProcessHistory", values);
                return Result();
            });
            P("spCrawlerQueuePriceInsert", c =>
            {
                var values = Columns("CrawlerQueuePrice", c, "queueID");
                values["dateEntered"] = DateTime.Now;
                Add("CrawlerQueuePrice", values);
                return Result();
            });
            P("spCrawlerQueuePricePopAndLog", c => Result(Select("CrawlerQueuePrice", PopPriceRequests(c, 1), "payload")));
            P("spCrawlerQueuePricePopAndLogBatch", c =>
            {
                var set = SqlResultSet.Of("parseDefinitionsLastUpdated datetime, sellerURL str");
                foreach (var r in PopPriceRequests(c, 10))
                {
                    set.Add(DefinitionsLastUpdated(r["sellerID"]), r["sellerURL"]);
                }
                return Result(set);
            });
            P("spIPUCheckIsValid", c =>
            {
                int sellerID = c.Get<int>("@sellerID");
                c.Set("@parseDefinitionLastUpdated", DefinitionsLastUpdated(sellerID));
                var limit = Where("SellerCrawlerLimit", "sellerID", sellerID).FirstOrDefault();
                var log = Where("CrawlerRequestLog", "sellerID", sellerID).ToList();
                int code = 1;
                if (limit == null)
                {
                    code = 9;
                }
                else if (log.Any(r => Same(r["productMatchID"], c.Get<long>("@productMatchID")) && (DateTime)r["dateEntered"] > DateTime.Now.AddMinutes(-c.Get<int>("@updateThresholdMinutes"))))
                {
                    code = 2;
                }
                else
                {
                    var exceeded = ThrottleRow(sellerID, c.Get<string>("@ipAddress", null));
                    code = (bool)exceeded[2] ? 5 : (bool)exceeded[4] ? 6 : (bool)exceeded[1] ? 7 : (bool)exceeded[3] ? 8 : 1;
                }
                return Scalar("checkCode int", code);
            });

            // Screenshots and MAP monitoring (ScreenCapture, MAPViolation).
            P("spScreenCaptureInsert", c =>
            {
                var storage = Where("ScreenCaptureStorage", "screenCaptureStorageID", c.Get<int>("@screenCaptureStorageID")).FirstOrDefault()
                    ?? throw new SqlError(547, 16, "The INSERT statement conflicted with the FOREIGN KEY constraint \"FK_ScreenCapture_ScreenCaptureStorage\".");
                var values = Columns("ScreenCapture", c, "screenCaptureID");
                values["failed"] = false;
                var row = Add("ScreenCapture", values);
                c.Set("@screenCaptureID", row["screenCaptureID"]);
                c.Set("@screenCaptureInternalStorageLocationPath", storage["internalPath"] + RelativePath(row));
                c.Set("@screenCaptureExternalStorageLocationPath", storage["externalPath"] + RelativePath(row));
                c.Set("@virtualDirectory", storage["virtualDirectory"]);
                return Result();
            });
            P("spScreenCaptureUpdateFailure", c =>
            {
                foreach (var r in Where("ScreenCapture", "screenCaptureID", c.Get<long>("@screenCaptureID")))
                {
                    Set(r, "failed", true);
                }
                return Result();
            });
            P("spScreenCaptureList", c =>
            {
                var set = SqlResultSet.Of("relativePath str");
                foreach (var r in CaptureSet(c.Get<long>("@screenCaptureID")))
                {
                    set.Add(RelativePath(r));
                }
                return Result(set);
            });
            P("spSellerScreenCapturePageNumbers", c =>
            {
                var set = SqlResultSet.Of("pageNumber int");
                foreach (var r in CaptureSet(c.Get<long>("@screenCaptureID")).Where(r => Same(r["sellerID"], c.Get<int>("@sellerID"))))
                {
                    set.Add(r["imageSequenceID"] is DBNull ? 1 : r["imageSequenceID"]);
                }
                return Result(set);
            });
            P("spMapMonitorScreenshotQueueCount", c => Scalar("queueCount int", Where("MapMonitorScreenshotQueue", "productMatchID", c.Get<long>("@productMatchID")).Count()));
            P("spMAPMonitorScreenshotsStautsCurrentByProductMatchID", c =>
            {
                var set = SqlResultSet.Of("productMatchID bigint, screenCaptureID bigint, screenshotPath str, dateModified datetime");
                var current = Where("ScreenCapture", "productMatchID", c.Get<long>("@productMatchID")).Where(r => !(bool)r["failed"])
                    .OrderByDescending(r => r["dateCollected"] as DateTime? ?? DateTime.MinValue).ThenByDescending(r => r["screenCaptureID"]).FirstOrDefault();
                if (current != null)
                {
                    set.Add(current["productMatchID"], current["screenCaptureID"], RelativePath(current), current["dateCollected"]);
                }
                return Result(set);
            });
            P("spMAPMonitorReviewByProductMatchID", c => Result(Select("MAPMonitorReview", Where("MAPMonitorReview", "productMatchID", c.Get<long>("@productMatchID")))));
            P("spMapMonitorScreenshotRequiringReviewIPUStatusGet", c => Result(Select("MapMonitorScreenshotRequiringReview",
                Where("MapMonitorScreenshotRequiringReview", "productMatchID", c.Get<long>("@productMatchID")))));
        }

        private SqlResult Delete(string table, string column, object value)
        {
            foreach (var r in Where(table, column, value))
            {
                Remove(table, r);
            }
            return Result();
        }

        private void RequireDefinition(Guid id, string table)
        {
            if (!Where("ParseDefinition2", "ParseDefinitionID", id).Any())
            {
                throw new SqlError(547, 16, $"The INSERT statement conflicted with the FOREIGN KEY constraint \"FK_{table}_ParseDefinition2\". The conflict occurred in table \"dbo.ParseDefinition2\", column 'ParseDefinitionID'.");
            }
        }

        private SqlResultSet RegExRows(IEnumerable<Row> rows)
        {
            var set = Select("SiteSpyRegExRetailerMatrix", new Row[0]);
            set.Columns.Add(new SqlColumn { Name = "regExTypeName", Type = typeof(string) });
            foreach (var r in rows)
            {
                var type = Where("SiteSpyRegExType", "RegExTypeID", r["RegExTypeID"]).FirstOrDefault();
                set.Rows.Add(set.Columns.Take(set.Columns.Count - 1).Select(col => r[col.Name]).Concat(new[] { type?["regExTypeName"] ?? DBNull.Value }).ToArray());
            }
            return set;
        }

        private SqlResult Lookup(SqlCall c, string table, string idColumn, string nameColumn, string parameter)
        {
            if (!c.Has(parameter))
            {
                return Scalar(idColumn + " int", 0);
            }
            var name = c.Get<string>(parameter).Trim();
            var row = Where(table, nameColumn, name).FirstOrDefault();
            if (row == null && c.Get("@autoInsertIfNotfound", false))
            {
                row = Add(table, nameColumn, name);
            }
            return Scalar(idColumn + " int", row?[idColumn] ?? 0);
        }

        private IEnumerable<Row> Matches(int productID) => Where("ProductMatch", "plp_id", productID).Where(r => Active(r));

        /// <summary>The seller's request counts in the request log against its limits: sellerID, ip hour, ip minute, global hour, global minute.</summary>
        private object[] ThrottleRow(int sellerID, string ipAddress)
        {
            var limit = Where("SellerCrawlerLimit", "sellerID", sellerID).FirstOrDefault();
            var log = Where("CrawlerRequestLog", "sellerID", sellerID).ToList();
            Func<string, bool, int, bool> over = (column, byIp, minutes) => limit != null && !(limit[column] is DBNull)
                && log.Count(r => (!byIp || Same(r["ipAddress"], ipAddress)) && (DateTime)r["dateEntered"] > DateTime.Now.AddMinutes(-minutes)) >= Convert.ToInt32(limit[column]);
            return new object[] { sellerID, over("ipHourLimit", true, 60), over("ipMinuteLimit", true, 1), over("globalHourLimit", false, 60), over("globalMinuteLimit", false, 1) };
        }

        /// <summary>Active sellers a product may be matched at: without an active match, or (reaudit) all with their match.</summary>
        private SqlResultSet SellersToMatch(SqlCall c, bool reaudit)
        {
            var set = SqlResultSet.Of(Throttle + (reaudit ? ", matchExists bit, url str" : string.Empty));
            var matches = Matches(c.Get<int>("@productID")).ToList();
            foreach (var vendor in Rows("Vendor").Where(r => Active(r)).OrderBy(r => r["vendor_id"]))
            {
                var match = matches.FirstOrDefault(m => Same(m["vendor_id"], vendor["vendor_id"]));
                if (match != null && !reaudit)
                {
                    continue;
                }
                var row = ThrottleRow((int)vendor["vendor_id"], c.Get<string>("@ipAddress", null)).ToList();
                if (reaudit)
                {
                    row.Add(match != null);
                    row.Add(match?["url"] ?? DBNull.Value);
                }
                set.Add(row.ToArray());
            }
            return set;
        }

        /// <summary>Takes up to count price requests, highest priority then oldest first, and logs each against the caller.</summary>
        private List<Row> PopPriceRequests(SqlCall c, int count)
        {
            var taken = Rows("CrawlerQueuePrice").OrderByDescending(r => r["queuePriority"]).ThenBy(r => r["queueID"]).Take(count).ToList();
            foreach (var r in taken)
            {
                Remove("CrawlerQueuePrice", r);
                Add("CrawlerRequestLog", "ipAddress", c.Get<string>("@ipAddress", null), "processID", c.Get<string>("@processID", null),
                    "sellerID", r["sellerID"], "productMatchID", r["productMatchID"], "dateEntered", DateTime.Now);
            }
            return taken;
        }

        private object DefinitionsLastUpdated(object sellerID)
        {
            var dates = Where("ParseDefinition2", "RetailerID", sellerID).Where(r => Same(r["RecordStatus"], 1) && r["DateModified"] is DateTime).Select(r => (DateTime)r["DateModified"]).ToList();
            return dates.Count == 0 ? (object)DBNull.Value : dates.Max();
        }

        /// <summary>A capture and the captures whose master it is, by sequence, less failed ones.</summary>
        private IEnumerable<Row> CaptureSet(long screenCaptureID) => Rows("ScreenCapture")
            .Where(r => (Same(r["screenCaptureID"], screenCaptureID) || Same(r["masterScreenCaptureID"], screenCaptureID)) && !(bool)r["failed"])
            .OrderBy(r => r["imageSequenceID"] as int? ?? 0);

        private static string RelativePath(Row r) => Convert.ToString(r["physicalLocationPathInStorage"], CultureInfo.InvariantCulture) + r["physicalFileName"];
    }
}
