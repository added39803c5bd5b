/*
 * Keeps the program's local SQLite database and writes incoming records into it. InitDatabase
 * copies a seed database file into the user's root directory when none is there yet, opens it
 * through the SqliteHelper held in m_SqlHelper, and declares sixteen tables in one transaction.
 * Most other methods take a record or a list of records, look for a stored row by a key column (a
 * guid, a category id or a brand id), then either insert the whole record or update a chosen set
 * of columns. Every writing method takes the shared m_objSync lock, and most wrap their changes in
 * BeginTransaction/Commit. InitDatabase has to run before anything else, and Close or Finish drops
 * the connection until InitDatabase runs again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Sqlite;
using MinoLix.Tool;
using UnityEngine;

namespace MinoLix.DatabaseOption
{
    /// <summary>
    /// One shared instance is reached through the Sington base, the same way this file reaches
    /// UserHelper with Sington&lt;UserHelper&gt;.Instance(). It owns a single SqliteHelper, so
    /// every caller shares one database and one transaction state.
    /// </summary>
    public class DatabaseHelper : Sington<DatabaseHelper>
    {
        /// <summary>
        /// Lock shared by every method that writes, and by SelectDataOne. C# locks are reentrant on
        /// the same thread, so a method holding it can call UpdateValue, which takes it again,
        /// without deadlocking. ReadTables and SelectTableData do not take it.
        /// </summary>
        protected object m_objSync = new object();
        /// <summary>
        /// Null until InitDatabase runs and null again after Close. Every data method calls into it
        /// directly, so any call made outside that window throws a NullReferenceException.
        /// </summary>
        private SqliteHelper m_SqlHelper = null;
        /// <summary>
        /// Seed database inside the streaming assets folder. It is used only as the source of the
        /// copy in InitDatabase and is never opened itself.
        /// </summary>
        public static string m_DatabaseFile = Application.streamingAssetsPath + "\\Database\\huanwuvr.db";

        public static string DataSource(string filepath)
        {
            return string.Format("data source={0}", filepath);
        }


        /// <summary>
        /// Opens, or reopens, the per-user database. The steps run in a fixed order: release any
        /// old connection, resolve the user's file, seed it if it is missing, open it, then declare
        /// the tables. Because Close runs first, calling this a second time replaces the connection
        /// instead of leaking the earlier one.
        /// </summary>
        public void InitDatabase()
        {
            // Closes any earlier helper before the field is overwritten, so its connection is not
            // left open.
            Close();
            // The working copy sits in the directory that UserHelper reports as the root. It is
            // not the streaming assets copy.
            string dbFile = Path.Combine(Sington<UserHelper>.Instance().GetRootDirectory(), "huanwuvr.db");
            // The copy happens only when the file is absent. An existing user database is never
            // replaced, so rows written in earlier sessions survive a restart.
            if (!File.Exists(dbFile))
            {
                EmFile.Copy(m_DatabaseFile, dbFile);
            }

            // From this point on the helper is open and every data method can use it.
            m_SqlHelper = new SqliteHelper(DataSource(dbFile));
            // Declaring the tables needs m_SqlHelper, so this step has to come after the
            // assignment above.
            CreateTables();
        }

        /// <summary>
        /// Declares the schema of all sixteen tables, each as a list of named columns, inside one
        /// transaction. It runs on every InitDatabase, including against the seeded file or a file
        /// kept from earlier sessions. What CreateTable does with a table that already exists
        /// therefore decides what happens to those databases. The insert, select and update methods
        /// below find their tables only through item.GetTableName() and pass column names as
        /// dictionary keys. Those names must match the table and column names declared here.
        /// </summary>
        void CreateTables()
        {
            // Every CreateTable call below runs in this one transaction and is committed together
            // at the end of the method.
            m_SqlHelper.BeginTransaction();
            #region GoodsCategory

            // GoodsCategoryId is the lookup key used by GoodsCategroyDataFill. Only CategoryName
            // is ever updated after a row is inserted.
            SqliteTable goodsCategory = new SqliteTable("GoodsCategory");
            // In every table, Id is built with the two-argument form and the flag set to true,
            // unlike all the other columns.
            goodsCategory.Columns.Add(new SqliteColumn("Id", true));
            goodsCategory.Columns.Add(new SqliteColumn("ServerId"));
            goodsCategory.Columns.Add(new SqliteColumn("GoodsCategoryId"));
            goodsCategory.Columns.Add(new SqliteColumn("ParentId"));
            // IsEnd is built with the six-argument form and the string "0" as its last argument.
            // The same form appears in NewCupboardGoods. Columns given only a name use the
            // constructor's default column type.
            goodsCategory.Columns.Add(new SqliteColumn("IsEnd", ColType.Integer, false, false, true, "0"));
            goodsCategory.Columns.Add(new SqliteColumn("CategoryName"));
            goodsCategory.Columns.Add(new SqliteColumn("Level", ColType.Integer));
            goodsCategory.Columns.Add(new SqliteColumn("UpdateTime", ColType.Integer));
            goodsCategory.Columns.Add(new SqliteColumn("CreateTime", ColType.Integer));
            m_SqlHelper.CreateTable(goodsCategory);
            #endregion

            #region NewCupboardGoods
            // Has the same columns as GoodsCategory plus Hide, Sort and Official.
            // NewCupboardGoodsDataFill keys it on GoodsCategoryId.
            SqliteTable newCupboardGoods = new SqliteTable("NewCupboardGoods");
            newCupboardGoods.Columns.Add(new SqliteColumn("Id", true));
            newCupboardGoods.Columns.Add(new SqliteColumn("ServerId"));
            newCupboardGoods.Columns.Add(new SqliteColumn("GoodsCategoryId"));
            newCupboardGoods.Columns.Add(new SqliteColumn("ParentId"));
            newCupboardGoods.Columns.Add(new SqliteColumn("IsEnd", ColType.Integer, false, false, true, "0"));
            newCupboardGoods.Columns.Add(new SqliteColumn("CategoryName"));
            newCupboardGoods.Columns.Add(new SqliteColumn("Level", ColType.Integer));
            newCupboardGoods.Columns.Add(new SqliteColumn("UpdateTime", ColType.Integer));
            newCupboardGoods.Columns.Add(new SqliteColumn("CreateTime", ColType.Integer));
            newCupboardGoods.Columns.Add(new SqliteColumn("Hide"));
            newCupboardGoods.Columns.Add(new SqliteColumn("Sort"));
            newCupboardGoods.Columns.Add(new SqliteColumn("Official", ColType.Integer));
            m_SqlHelper.CreateTable(newCupboardGoods);
            #endregion
            
            #region GoodsItem
            // GoodsGuid is the key column for GoodsItemDataFill and GoodsItemDataOne. X, Y and Z
            // are declared Decimal; Position and the two times are Integer.
            SqliteTable goodsItem = new SqliteTable("GoodsItem");
            goodsItem.Columns.Add(new SqliteColumn("Id", true));
            goodsItem.Columns.Add(new SqliteColumn("CategoryId"));
            goodsItem.Columns.Add(new SqliteColumn("CategoryPath"));
            goodsItem.Columns.Add(new SqliteColumn("Name"));
            goodsItem.Columns.Add(new SqliteColumn("ImgUrl"));
            goodsItem.Columns.Add(new SqliteColumn("LocalPath"));
            goodsItem.Columns.Add(new SqliteColumn("GoodsGuid"));
            goodsItem.Columns.Add(new SqliteColumn("ResGuid"));
            goodsItem.Columns.Add(new SqliteColumn("X", ColType.Decimal));
            goodsItem.Columns.Add(new SqliteColumn("Y", ColType.Decimal));
            goodsItem.Columns.Add(new SqliteColumn("Z", ColType.Decimal));
            goodsItem.Columns.Add(new SqliteColumn("Position", ColType.Integer));
            goodsItem.Columns.Add(new SqliteColumn("Description"));
            goodsItem.Columns.Add(new SqliteColumn("UpdateTime", ColType.Integer));
            goodsItem.Columns.Add(new SqliteColumn("CreateTime", ColType.Integer));
            m_SqlHelper.CreateTable(goodsItem);
            #endregion

            #region Resource
            // Guid is the key column for ResourceDataOne. MeshName, cid0, cid1, cid2 and ImgUrl
            // are not in that method's update set, so after the first insert they keep their
            // stored values.
            SqliteTable resource = new SqliteTable("Resource");
            resource.Columns.Add(new SqliteColumn("Id", true));
            resource.Columns.Add(new SqliteColumn("Name"));
            resource.Columns.Add(new SqliteColumn("MeshName"));
            resource.Columns.Add(new SqliteColumn("Guid"));
            resource.Columns.Add(new SqliteColumn("GoodId"));
            resource.Columns.Add(new SqliteColumn("MapId"));
            resource.Columns.Add(new SqliteColumn("CompanyId"));
            resource.Columns.Add(new SqliteColumn("AssetUrl"));
            resource.Columns.Add(new SqliteColumn("LowAssetUrl"));
            resource.Columns.Add(new SqliteColumn("X", ColType.Decimal));
            resource.Columns.Add(new SqliteColumn("Y", ColType.Decimal));
            resource.Columns.Add(new SqliteColumn("Z", ColType.Decimal));
            resource.Columns.Add(new SqliteColumn("Position", ColType.Integer));
            resource.Columns.Add(new SqliteColumn("UpdateTime", ColType.Integer));
            resource.Columns.Add(new SqliteColumn("CreateTime", ColType.Integer));
            resource.Columns.Add(new SqliteColumn("cid0"));
            resource.Columns.Add(new SqliteColumn("cid1"));
            resource.Columns.Add(new SqliteColumn("cid2"));
            resource.Columns.Add(new SqliteColumn("ImgUrl"));
            m_SqlHelper.CreateTable(resource);
            #endregion
            
            #region GroupResource
            // Keyed by Guid in GroupResourceDataOne, which rewrites every column except Id when a
            // row already exists.
            SqliteTable groupResource = new SqliteTable("GroupResource");
            groupResource.Columns.Add(new SqliteColumn("Id", true));
            groupResource.Columns.Add(new SqliteColumn("Name"));
            groupResource.Columns.Add(new SqliteColumn("Guid"));
            groupResource.Columns.Add(new SqliteColumn("GroupType"));
            groupResource.Columns.Add(new SqliteColumn("GroupBrand"));
            groupResource.Columns.Add(new SqliteColumn("GroupDescription"));
            groupResource.Columns.Add(new SqliteColumn("UpdateTime", ColType.Integer));
            groupResource.Columns.Add(new SqliteColumn("CreateTime", ColType.Integer));
            m_SqlHelper.CreateTable(groupResource);
            #endregion

            #region ObjGroupResource
            // Keyed by Guid in ObjGroupResourceDataOne. Position is declared Integer here, as in
            // GoodsItem and Resource.
            SqliteTable objGroupResource = new SqliteTable("ObjGroupResource");
            objGroupResource.Columns.Add(new SqliteColumn("Id", true));
            objGroupResource.Columns.Add(new SqliteColumn("Name"));
            objGroupResource.Columns.Add(new SqliteColumn("Guid"));
            objGroupResource.Columns.Add(new SqliteColumn("ObjGroupDescription"));
            objGroupResource.Columns.Add(new SqliteColumn("UpdateTime", ColType.Integer));
            objGroupResource.Columns.Add(new SqliteColumn("CreateTime", ColType.Integer));
            objGroupResource.Columns.Add(new SqliteColumn("Position", ColType.Integer));
            m_SqlHelper.CreateTable(objGroupResource);
            #endregion

            #region BluePrintInfo
            // Keyed by Guid in BulePrintDataOne. There, UpdateTime decides whether a stored row is
            // refreshed, and HxGuid is written only on insert.
            SqliteTable bluePrintInfo = new SqliteTable("BluePrintInfo");
            bluePrintInfo.Columns.Add(new SqliteColumn("Id", true));
            bluePrintInfo.Columns.Add(new SqliteColumn("Title"));
            bluePrintInfo.Columns.Add(new SqliteColumn("Guid"));
            bluePrintInfo.Columns.Add(new SqliteColumn("HxGuid"));
            bluePrintInfo.Columns.Add(new SqliteColumn("ImgPath"));
            bluePrintInfo.Columns.Add(new SqliteColumn("ImgUrl"));
            bluePrintInfo.Columns.Add(new SqliteColumn("IsDelete", ColType.Integer));
            bluePrintInfo.Columns.Add(new SqliteColumn("UpdateTime", ColType.Integer));
            m_SqlHelper.CreateTable(bluePrintInfo);

            #endregion

            #region HouseModelInfo
            // Keyed by Guid in HouseModelInfoDataOne, which compares UpdateTime the same way
            // BulePrintDataOne does.
            SqliteTable houseModelInfo = new SqliteTable("HouseModelInfo");
            houseModelInfo.Columns.Add(new SqliteColumn("Id", true));
            houseModelInfo.Columns.Add(new SqliteColumn("Title"));
            houseModelInfo.Columns.Add(new SqliteColumn("Guid"));
            houseModelInfo.Columns.Add(new SqliteColumn("ImgUrl"));
            houseModelInfo.Columns.Add(new SqliteColumn("ImgPath"));
            houseModelInfo.Columns.Add(new SqliteColumn("IsDelete", ColType.Integer));
            houseModelInfo.Columns.Add(new SqliteColumn("UpdateTime", ColType.Integer));
            m_SqlHelper.CreateTable(houseModelInfo);

            #endregion


            #region MyBluePrintDetail

            // The table is named MyBluePrintDetails. That name, not the region label, is what the
            // matching record type must return from GetTableName.
            SqliteTable myBluePrintDetails = new SqliteTable("MyBluePrintDetails");
            myBluePrintDetails.Columns.Add(new SqliteColumn("Id", true));
            myBluePrintDetails.Columns.Add(new SqliteColumn("Title"));
            myBluePrintDetails.Columns.Add(new SqliteColumn("Guid"));
            myBluePrintDetails.Columns.Add(new SqliteColumn("ImgPath"));
            myBluePrintDetails.Columns.Add(new SqliteColumn("Desc"));
            myBluePrintDetails.Columns.Add(new SqliteColumn("CreateTime", ColType.Integer));
            myBluePrintDetails.Columns.Add(new SqliteColumn("UpdateTime", ColType.Integer));
            myBluePrintDetails.Columns.Add(new SqliteColumn("FileUrl"));
            myBluePrintDetails.Columns.Add(new SqliteColumn("FilePath"));
            m_SqlHelper.CreateTable(myBluePrintDetails);
            #endregion

            #region HouseModelDetails
            // Keyed by Guid. Area and RoomCount are the only Integer columns besides the two time
            // columns.
            SqliteTable houseModelDetails = new SqliteTable("HouseModelDetails");
            houseModelDetails.Columns.Add(new SqliteColumn("Id", true));
            houseModelDetails.Columns.Add(new SqliteColumn("Title"));
            houseModelDetails.Columns.Add(new SqliteColumn("Guid"));
            houseModelDetails.Columns.Add(new SqliteColumn("ImgPath"));
            houseModelDetails.Columns.Add(new SqliteColumn("LoupanName"));
            houseModelDetails.Columns.Add(new SqliteColumn("City"));
            houseModelDetails.Columns.Add(new SqliteColumn("Area", ColType.Integer));
            houseModelDetails.Columns.Add(new SqliteColumn("RoomCount", ColType.Integer));
            houseModelDetails.Columns.Add(new SqliteColumn("CreateTime", ColType.Integer));
            houseModelDetails.Columns.Add(new SqliteColumn("UpdateTime", ColType.Integer));
            houseModelDetails.Columns.Add(new SqliteColumn("FileUrl"));
            houseModelDetails.Columns.Add(new SqliteColumn("FilePath"));
            m_SqlHelper.CreateTable(houseModelDetails);
            #endregion
            
            #region MyRenderPic

            // A row is identified by the pair Guid and Resolution, so one Guid can have one row
            // for each resolution. Add_Time and Mdy_Time are declared with the default column
            // type, unlike the Integer time columns in other tables.
            SqliteTable myRenderPic = new SqliteTable("MyRenderPic");
            myRenderPic.Columns.Add(new SqliteColumn("Id", true));
            myRenderPic.Columns.Add(new SqliteColumn("Guid"));
            myRenderPic.Columns.Add(new SqliteColumn("Home_Guid"));
            myRenderPic.Columns.Add(new SqliteColumn("State", ColType.Integer));
            myRenderPic.Columns.Add(new SqliteColumn("Add_Time"));
            myRenderPic.Columns.Add(new SqliteColumn("Mdy_Time"));
            myRenderPic.Columns.Add(new SqliteColumn("Img"));
            myRenderPic.Columns.Add(new SqliteColumn("File"));
            myRenderPic.Columns.Add(new SqliteColumn("Resolution"));
            m_SqlHelper.CreateTable(myRenderPic);
            #endregion
            
            #region MyPanoramaPic
            // Uses the same Guid plus Resolution key as MyRenderPic. Show_Url and Qrcode are
            // written only when the row is first inserted.
            SqliteTable myPanoramaPic = new SqliteTable("MyPanoramaPic");
            myPanoramaPic.Columns.Add(new SqliteColumn("Id", true));
            myPanoramaPic.Columns.Add(new SqliteColumn("Guid"));
            myPanoramaPic.Columns.Add(new SqliteColumn("Home_Guid"));
            myPanoramaPic.Columns.Add(new SqliteColumn("State", ColType.Integer));
            myPanoramaPic.Columns.Add(new SqliteColumn("Add_Time"));
            myPanoramaPic.Columns.Add(new SqliteColumn("Mdy_Time"));
            myPanoramaPic.Columns.Add(new SqliteColumn("Img"));
            myPanoramaPic.Columns.Add(new SqliteColumn("Show_Url"));
            myPanoramaPic.Columns.Add(new SqliteColumn("Qrcode"));
            myPanoramaPic.Columns.Add(new SqliteColumn("File"));
            myPanoramaPic.Columns.Add(new SqliteColumn("Resolution"));
            m_SqlHelper.CreateTable(myPanoramaPic);
            #endregion

            #region ScreenShot
            // Holds only a Guid and a File. ScreenShotDataOne keys on Guid and updates only File.
            SqliteTable screenShot = new SqliteTable("ScreenShot");
            screenShot.Columns.Add(new SqliteColumn("Id", true));
            screenShot.Columns.Add(new SqliteColumn("Guid"));
            screenShot.Columns.Add(new SqliteColumn("File"));
            m_SqlHelper.CreateTable(screenShot);
            #endregion

            #region Brand

            // BrandId is the key column for BrandDataFill. Only BrandName changes after the first
            // insert.
            SqliteTable brand = new SqliteTable("Brand");
            brand.Columns.Add(new SqliteColumn("Id", true));
            brand.Columns.Add(new SqliteColumn("BrandId"));
            brand.Columns.Add(new SqliteColumn("BrandName"));
            m_SqlHelper.CreateTable(brand);
            #endregion

            #region GroupItem

            // Keyed by Guid. GroupItemDataOne updates Name, ImgUrl and GroupDescription, so
            // LocalPath keeps its stored value.
            SqliteTable groupItem = new SqliteTable("GroupItem");
            groupItem.Columns.Add(new SqliteColumn("Id", true));
            groupItem.Columns.Add(new SqliteColumn("Name"));
            groupItem.Columns.Add(new SqliteColumn("Guid"));
            groupItem.Columns.Add(new SqliteColumn("ImgUrl"));
            groupItem.Columns.Add(new SqliteColumn("LocalPath"));
            groupItem.Columns.Add(new SqliteColumn("GroupDescription"));
            m_SqlHelper.CreateTable(groupItem);
            #endregion

            #region ObjGroupItem
            // Keyed by Guid. It is filled only by ObjGroupItemDataFill, which never updates a
            // stored row.
            SqliteTable objGroupItem = new SqliteTable("ObjGroupItem");
            objGroupItem.Columns.Add(new SqliteColumn("Id", true));
            objGroupItem.Columns.Add(new SqliteColumn("Name"));
            objGroupItem.Columns.Add(new SqliteColumn("Guid"));
            objGroupItem.Columns.Add(new SqliteColumn("ImgUrl"));
            objGroupItem.Columns.Add(new SqliteColumn("LocalPath"));
            objGroupItem.Columns.Add(new SqliteColumn("ObjGroupDescription"));
            m_SqlHelper.CreateTable(objGroupItem);
            #endregion

            // Commits all sixteen table declarations in one step.
            m_SqlHelper.Commit();
        }

        /// <summary>
        /// Returns every row of the named table mapped onto T. It takes no lock and starts no
        /// transaction.
        /// </summary>
        public IList<T> ReadTables<T>(string tableName) where T : new()
        {
            return m_SqlHelper.SelectTable<T>(tableName);
        }

        /// <summary>
        /// Returns the rows matching the column-to-value pairs in dicCond. Like ReadTables, it does
        /// not take m_objSync.
        /// </summary>
        public IList<T> SelectTableData<T>(string tableName, Dictionary<string, object> dicCond) where T : new()
        {
            return m_SqlHelper.Select<T>(tableName, dicCond);
        }

        /// <summary>
        /// Inserts the record's InitDic values into the table named by GetTableName, with no check
        /// for an existing row. Calling it twice with the same record therefore issues two inserts,
        /// unlike the DataOne methods.
        /// </summary>
        public void InsertDataOne(TableBase tableObj)
        {
            // Holding the lock across Begin, Insert and Commit keeps another thread's transaction
            // from opening on the shared helper in between.
            lock (m_objSync)
            {
                m_SqlHelper.BeginTransaction();
                m_SqlHelper.Insert(tableObj.GetTableName(), tableObj.InitDic());
                m_SqlHelper.Commit();
            }
        }

        /// <summary>
        /// Upserts a batch of categories keyed on GoodsCategoryId, all inside one transaction. A
        /// missing id gets its full InitDic row. A stored id gets only its CategoryName rewritten,
        /// and only when the name differs. For example, with stored (5, "Sofa") and incoming (5,
        /// "Sofas"), (7, "Bed"), id 5 gets an update and id 7 an insert. An empty list just opens
        /// and commits an empty transaction.
        /// </summary>
        public void GoodsCategroyDataFill(IList<GoodsCategory> lis)
        {
            lock (m_objSync)
            {
                m_SqlHelper.BeginTransaction();
                foreach (GoodsCategory item in lis)
                {
                    Dictionary<string, object> dicCond = new Dictionary<string, object>();
                    dicCond.Add("GoodsCategoryId", item.GoodsCategoryId);
                    // One lookup per item. Each lookup runs inside the open transaction, on the
                    // same helper that performs the inserts.
                    GoodsCategory obj = m_SqlHelper.SelectOne<GoodsCategory>(item.GetTableName(), dicCond);
                    if (obj == null)
                    {
                        m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    }
                    else
                    {
                        // Compares names only, so changes to other fields of an incoming category
                        // never reach a stored row.
                        if (!obj.CategoryName.Equals(item.CategoryName))
                        {
                            Dictionary<string, object> dicData = new Dictionary<string, object>();
                            dicData.Add("CategoryName", item.CategoryName);
                            Dictionary<string, object> dicUpdateCond = new Dictionary<string, object>();
                            dicUpdateCond.Add("GoodsCategoryId", item.GoodsCategoryId);
                            // UpdateValue takes m_objSync again on this same thread. Because the
                            // lock is reentrant, this does not block. The update joins the batch
                            // transaction, since UpdateValue starts none of its own.
                            UpdateValue(item.GetTableName(), dicData, dicUpdateCond);
                        }
                    }
                }
                m_SqlHelper.Commit();
            }
        }


        /// <summary>
        /// Same upsert as GoodsCategroyDataFill, applied to the NewCupboardGoods table. For stored
        /// rows only CategoryName is refreshed, so Hide, Sort and Official keep the values from the
        /// first insert.
        /// </summary>
        public void NewCupboardGoodsDataFill(IList<NewCupboardGoods> lis)
        {
            lock (m_objSync)
            {
                m_SqlHelper.BeginTransaction();
                foreach (NewCupboardGoods item in lis)
                {
                    Dictionary<string, object> dicCond = new Dictionary<string, object>();
                    dicCond.Add("GoodsCategoryId", item.GoodsCategoryId);
                    NewCupboardGoods obj = m_SqlHelper.SelectOne<NewCupboardGoods>(item.GetTableName(), dicCond);
                    if (obj == null)
                    {
                        m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    }
                    else
                    {
                        if (!obj.CategoryName.Equals(item.CategoryName))
                        {
                            Dictionary<string, object> dicData = new Dictionary<string, object>();
                            dicData.Add("CategoryName", item.CategoryName);
                            Dictionary<string, object> dicUpdateCond = new Dictionary<string, object>();
                            dicUpdateCond.Add("GoodsCategoryId", item.GoodsCategoryId);
                            UpdateValue(item.GetTableName(), dicData, dicUpdateCond);
                        }
                    }
                }
                m_SqlHelper.Commit();
            }
        }

        /// <summary>
        /// Insert-only batch keyed on GoodsGuid. Items already stored are left untouched;
        /// GoodsItemDataOne is the method that refreshes them. Existence is tested by whether
        /// Select returns an empty list, not by SelectOne.
        /// </summary>
        public void GoodsItemDataFill(IList<GoodsItem> lis)
        {
            lock (m_objSync)
            {
                m_SqlHelper.BeginTransaction();
                foreach (GoodsItem item in lis)
                {
                    Dictionary<string, object> dicCond = new Dictionary<string, object>();
                    dicCond.Add("GoodsGuid", item.GoodsGuid);
                    IList<GoodsItem> objLis = m_SqlHelper.Select<GoodsItem>(item.GetTableName(), dicCond);
                    if (objLis.Count() == 0)
                    {
                        m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    }
                }
                m_SqlHelper.Commit();
            }
        }


        /// <summary>
        /// Single-record upsert keyed on Guid. The lookup runs before any transaction. Then either
        /// the full row is inserted, or the listed columns are overwritten, each in its own short
        /// transaction. There is no timestamp check, so an existing row is rewritten every time
        /// this is called.
        /// </summary>
        public void ResourceDataOne(Resource item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);
                // The read happens outside a transaction, but inside the lock, so other writers in
                // this class cannot change the table between this read and the write below.
                IList<Resource> objLIs = m_SqlHelper.Select<Resource>(item.GetTableName(), dicCond);
                if (objLIs.Count() == 0)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                }
                else
                {
                    // Guid is both written and used as the condition, so it is rewritten with the
                    // same value. Columns missing from this list (MeshName, cid0 to cid2, ImgUrl)
                    // keep what is stored.
                    Dictionary<string, object> dicValue = new Dictionary<string, object>();
                    dicValue.Add("Name", item.Name);
                    dicValue.Add("Guid", item.Guid);
                    dicValue.Add("GoodId", item.GoodId);
                    dicValue.Add("MapId", item.MapId);
                    dicValue.Add("CompanyId", item.CompanyId);
                    dicValue.Add("AssetUrl", item.AssetUrl);
                    dicValue.Add("LowAssetUrl", item.LowAssetUrl);
                    dicValue.Add("X", item.X);
                    dicValue.Add("Y", item.Y);
                    dicValue.Add("Z", item.Z);
                    dicValue.Add("Position", item.Position);
                    dicValue.Add("UpdateTime", item.UpdateTime);
                    dicValue.Add("CreateTime", item.CreateTime);

                    Dictionary<string, object> dicUpdateCond = new Dictionary<string, object>();
                    dicUpdateCond.Add("Guid", item.Guid);
                    m_SqlHelper.BeginTransaction();
                    UpdateValue(item.GetTableName(), dicValue, dicUpdateCond);
                    m_SqlHelper.Commit();
                }
            }
        }

        /// <summary>
        /// Upserts one goods item keyed on GoodsGuid. A stored row is refreshed only when
        /// UpdateTime differs, in either direction. For example, with stored 100: incoming 100 does
        /// nothing, 120 updates, and 90 also updates, because the test is != rather than &gt;.
        /// CategoryId, LocalPath, ResGuid, X, Y, Z, Position and CreateTime are written only on
        /// insert.
        /// </summary>
        public void GoodsItemDataOne(GoodsItem item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("GoodsGuid", item.GoodsGuid);
                GoodsItem obj = m_SqlHelper.SelectOne<GoodsItem>(item.GetTableName(), dicCond);
                if (obj == null)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                }
                else
                {
                    // Equal UpdateTime values skip the write completely, so a changed field
                    // arriving with an unchanged timestamp is not stored.
                    if (item.UpdateTime != obj.UpdateTime)
                    {
                        Dictionary<string, object> dicData = new Dictionary<string, object>();
                        dicData.Add("CategoryPath", item.CategoryPath);
                        dicData.Add("Name", item.Name);
                        dicData.Add("ImgUrl", item.ImgUrl);
                        dicData.Add("Description", item.Description);
                        dicData.Add("UpdateTime", item.UpdateTime);

                        Dictionary<string, object> dicUpdateCond = new Dictionary<string, object>();
                        dicUpdateCond.Add("GoodsGuid", item.GoodsGuid);
                        m_SqlHelper.BeginTransaction();
                        UpdateValue(item.GetTableName(), dicData, dicUpdateCond);
                        m_SqlHelper.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Upserts a render picture keyed on the pair Guid and Resolution. An existing row always
        /// gets its listed columns rewritten, with no timestamp check. Resolution is left out of
        /// the value set because it is part of the match condition, so a row never moves to another
        /// resolution.
        /// </summary>
        public void MyRenderPicDataOne(RenderPicInfo item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);
                dicCond.Add("Resolution", item.Resolution);
                // Both key columns go into the lookup. The same Guid with a new Resolution counts
                // as a new row and is inserted.
                RenderPicInfo obj = m_SqlHelper.SelectOne<RenderPicInfo>(item.GetTableName(), dicCond);
                if (obj == null)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                }
                else
                {
                    Dictionary<string, object> dicValue = new Dictionary<string, object>();
                    dicValue.Add("Guid", item.Guid);
                    dicValue.Add("Home_Guid", item.Home_Guid);
                    dicValue.Add("State", item.State);
                    dicValue.Add("Add_Time", item.Add_Time);
                    dicValue.Add("Mdy_Time", item.Mdy_Time);
                    dicValue.Add("File", item.File);
                    dicValue.Add("Img", item.Img);

                    Dictionary<string, object> dicUpdateCond = new Dictionary<string, object>();
                    dicUpdateCond.Add("Guid", item.Guid);
                    dicUpdateCond.Add("Resolution", item.Resolution);
                    m_SqlHelper.BeginTransaction();
                    UpdateValue(item.GetTableName(), dicValue, dicUpdateCond);
                    m_SqlHelper.Commit();
                }
            }
        }

        /// <summary>
        /// Same Guid plus Resolution upsert as MyRenderPicDataOne, applied to the panorama table.
        /// Show_Url and Qrcode are not in the update set, so an existing row keeps the values it
        /// was inserted with.
        /// </summary>
        public void MyPanoramaPicDataOne(PanoramaPicInfo item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);
                dicCond.Add("Resolution", item.Resolution);
                PanoramaPicInfo obj = m_SqlHelper.SelectOne<PanoramaPicInfo>(item.GetTableName(), dicCond);
                if (obj == null)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                }
                else
                {
                    Dictionary<string, object> dicValue = new Dictionary<string, object>();
                    dicValue.Add("Guid", item.Guid);
                    dicValue.Add("Home_Guid", item.Home_Guid);
                    dicValue.Add("State", item.State);
                    dicValue.Add("Add_Time", item.Add_Time);
                    dicValue.Add("Mdy_Time", item.Mdy_Time);
                    dicValue.Add("File", item.File);
                    dicValue.Add("Img", item.Img);

                    Dictionary<string, object> dicUpdateCond = new Dictionary<string, object>();
                    dicUpdateCond.Add("Guid", item.Guid);
                    dicUpdateCond.Add("Resolution", item.Resolution);
                    m_SqlHelper.BeginTransaction();
                    UpdateValue(item.GetTableName(), dicValue, dicUpdateCond);
                    m_SqlHelper.Commit();
                }
            }
        }

        /// <summary>
        /// Upserts a screenshot keyed on Guid. The looked-up row is only tested for null. An
        /// existing row gets just its File column replaced.
        /// </summary>
        public void ScreenShotDataOne(ScreenShotInfo item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);
                RenderPicInfo obj = m_SqlHelper.SelectOne<RenderPicInfo>(item.GetTableName(), dicCond);
                if (obj == null)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                }
                else
                {
                    Dictionary<string, object> dicValue = new Dictionary<string, object>();
                    dicValue.Add("File", item.File);

                    Dictionary<string, object> dicUpdateCond = new Dictionary<string, object>();
                    dicUpdateCond.Add("Guid", item.Guid);
                    m_SqlHelper.BeginTransaction();
                    UpdateValue(item.GetTableName(), dicValue, dicUpdateCond);
                    m_SqlHelper.Commit();
                }
            }
        }


        /// <summary>
        /// Upserts a blueprint keyed on Guid. A stored row changes only when its UpdateTime differs
        /// from the incoming one. Then Title, ImgPath, ImgUrl, IsDelete and UpdateTime are
        /// overwritten, while HxGuid keeps its stored value.
        /// </summary>
        public void BulePrintDataOne(BluePrintInfo item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);
                BluePrintInfo _item = m_SqlHelper.SelectOne<BluePrintInfo>(item.GetTableName(), dicCond);
                if (_item == null)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                }
                else
                {
                    // Works like GoodsItemDataOne: any difference triggers the write, so an older
                    // incoming UpdateTime also overwrites the stored row.
                    if (_item.UpdateTime != item.UpdateTime)
                    {
                        Dictionary<string, object> dicData = new Dictionary<string, object>();
                        dicData.Add("Title", item.Title);
                        dicData.Add("ImgPath", item.ImgPath);
                        dicData.Add("ImgUrl", item.ImgUrl);
                        dicData.Add("IsDelete", item.IsDelete);
                        dicData.Add("UpdateTime", item.UpdateTime);

                        Dictionary<string, object> dicUpdateCond = new Dictionary<string, object>();
                        dicUpdateCond.Add("Guid", item.Guid);
                        m_SqlHelper.BeginTransaction();
                        UpdateValue(item.GetTableName(), dicData, dicUpdateCond);
                        m_SqlHelper.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Upserts a blueprint detail keyed on Guid, gated on a differing UpdateTime. Unlike the
        /// info tables, the update also rewrites CreateTime, FileUrl and FilePath.
        /// </summary>
        public void MyBluePrintDetailsDataOne(MyBluePrintDetails item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);
                MyBluePrintDetails _item = m_SqlHelper.SelectOne<MyBluePrintDetails>(item.GetTableName(), dicCond);
                if (_item == null)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                }
                else
                {
                    if (_item.UpdateTime != item.UpdateTime)
                    {
                        Dictionary<string, object> dicData = new Dictionary<string, object>();
                        dicData.Add("Title", item.Title);
                        dicData.Add("ImgPath", item.ImgPath);
                        dicData.Add("Desc", item.Desc);
                        dicData.Add("CreateTime", item.CreateTime);
                        dicData.Add("FileUrl", item.FileUrl);
                        dicData.Add("UpdateTime", item.UpdateTime);
                        dicData.Add("FilePath", item.FilePath);
                        Dictionary<string, object> dicUpdateCond = new Dictionary<string, object>();
                        dicUpdateCond.Add("Guid", item.Guid);
                        m_SqlHelper.BeginTransaction();
                        UpdateValue(item.GetTableName(), dicData, dicUpdateCond);
                        m_SqlHelper.Commit();
                    }
                }
            }
        }
        
        /// <summary>
        /// Upserts a house model summary keyed on Guid. The UpdateTime gate is the same as in
        /// BulePrintDataOne, and so is the set of columns overwritten.
        /// </summary>
        public void HouseModelInfoDataOne(HouseModelInfo item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);
                HouseModelInfo _item = m_SqlHelper.SelectOne<HouseModelInfo>(item.GetTableName(), dicCond);
                if (_item == null)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                }
                else
                {
                    if (_item.UpdateTime != item.UpdateTime)
                    {
                        Dictionary<string, object> dicData = new Dictionary<string, object>();
                        dicData.Add("Title", item.Title);
                        dicData.Add("ImgUrl", item.ImgUrl);
                        dicData.Add("ImgPath", item.ImgPath);
                        dicData.Add("IsDelete", item.IsDelete);
                        dicData.Add("UpdateTime", item.UpdateTime);

                        Dictionary<string, object> dicUpdateCond = new Dictionary<string, object>();
                        dicUpdateCond.Add("Guid", item.Guid);
                        m_SqlHelper.BeginTransaction();
                        UpdateValue(item.GetTableName(), dicData, dicUpdateCond);
                        m_SqlHelper.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Upserts a house model detail keyed on Guid, gated on a differing UpdateTime. Only the
        /// columns placed in dicData below are overwritten; every other column keeps its stored
        /// value.
        /// </summary>
        public void HouseModelDetailsDataOne(HouseModelDetails item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);
                MyBluePrintDetails _item = m_SqlHelper.SelectOne<MyBluePrintDetails>(item.GetTableName(), dicCond);
                if (_item == null)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                }
                else
                {
                    if (_item.UpdateTime != item.UpdateTime)
                    {
                        Dictionary<string, object> dicData = new Dictionary<string, object>();
                        dicData.Add("Title", item.Title);
                        dicData.Add("ImgPath", item.ImgPath);
                        dicData.Add("CreateTime", item.CreateTime);
                        dicData.Add("FileUrl", item.FileUrl);
                        dicData.Add("UpdateTime", item.UpdateTime);
                        dicData.Add("LoupanName", item.LoupanName);
                        dicData.Add("City", item.City);
                        dicData.Add("Area", item.Area);
                        dicData.Add("RoomCount", item.RoomCount);

                        Dictionary<string, object> dicUpdateCond = new Dictionary<string, object>();
                        dicUpdateCond.Add("Guid", item.Guid);
                        m_SqlHelper.BeginTransaction();
                        UpdateValue(item.GetTableName(), dicData, dicUpdateCond);
                        m_SqlHelper.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Batch upsert of brands keyed on BrandId, in one transaction. A new id gets its full row;
        /// a stored id gets BrandName rewritten only when the name differs. The nested UpdateValue
        /// call re-enters the lock, as in the category fill.
        /// </summary>
        public void BrandDataFill(IList<Brand> lis)
        {
            lock (m_objSync)
            {
                m_SqlHelper.BeginTransaction();
                foreach (Brand item in lis)
                {
                    Dictionary<string, object> dicCond = new Dictionary<string, object>();
                    dicCond.Add("BrandId", item.BrandId);
                    Brand obj = m_SqlHelper.SelectOne<Brand>(item.GetTableName(), dicCond);
                    if (obj == null)
                    {
                        m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    }
                    else
                    {
                        if (!obj.BrandName.Equals(item.BrandName))
                        {
                            Dictionary<string, object> dicData = new Dictionary<string, object>();
                            dicData.Add("BrandName", item.BrandName);
                            Dictionary<string, object> dicUpdateCond = new Dictionary<string, object>();
                            dicUpdateCond.Add("BrandId", item.BrandId);
                            UpdateValue(item.GetTableName(), dicData, dicUpdateCond);
                        }
                    }
                }
                m_SqlHelper.Commit();
            }
        }


        /// <summary>
        /// Insert-only batch keyed on Guid, in one transaction. A group already stored is skipped,
        /// not refreshed; GroupItemDataOne is the method that updates one.
        /// </summary>
        public void GroupItemDataFill(IList<GroupItem> lis)
        {
            lock (m_objSync)
            {
                m_SqlHelper.BeginTransaction();
                foreach (GroupItem item in lis)
                {
                    Dictionary<string, object> dicCond = new Dictionary<string, object>();
                    dicCond.Add("Guid", item.Guid);
                    IList<GroupItem> objLis = m_SqlHelper.Select<GroupItem>(item.GetTableName(), dicCond);
                    if (objLis.Count() == 0)
                    {
                        m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    }
                }
                m_SqlHelper.Commit();
            }
        }

        /// <summary>
        /// Insert-only batch keyed on Guid, like GroupItemDataFill but for the ObjGroupItem table.
        /// Stored rows are never changed by this path.
        /// </summary>
        public void ObjGroupItemDataFill(IList<ObjGroupItem> lis)
        {
            lock (m_objSync)
            {
                m_SqlHelper.BeginTransaction();
                foreach (ObjGroupItem item in lis)
                {
                    Dictionary<string, object> dicCond = new Dictionary<string, object>();
                    dicCond.Add("Guid", item.Guid);
                    IList<ObjGroupItem> objLis = m_SqlHelper.Select<ObjGroupItem>(item.GetTableName(), dicCond);
                    if (objLis.Count() == 0)
                    {
                        m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    }
                }
                m_SqlHelper.Commit();
            }
        }

        /// <summary>
        /// Upserts one group item keyed on Guid. An existing row always gets Name, ImgUrl and
        /// GroupDescription rewritten, with no timestamp check, while LocalPath keeps its stored
        /// value.
        /// </summary>
        public void GroupItemDataOne(GroupItem item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);
                GroupItem obj = m_SqlHelper.SelectOne<GroupItem>(item.GetTableName(), dicCond);
                if (obj == null)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                }
                else
                {
                    Dictionary<string, object> dicData = new Dictionary<string, object>();
                    dicData.Add("Name", item.Name);
                    dicData.Add("ImgUrl", item.ImgUrl);
                    dicData.Add("GroupDescription", item.GroupDescription);

                    Dictionary<string, object> dicUpdateCond = new Dictionary<string, object>();
                    dicUpdateCond.Add("Guid", item.Guid);
                    m_SqlHelper.BeginTransaction();
                    UpdateValue(item.GetTableName(), dicData, dicUpdateCond);
                    m_SqlHelper.Commit();
                }
            }
        }

        /// <summary>
        /// Upserts a group resource keyed on Guid. An existing row is rewritten on every call,
        /// including CreateTime, with no timestamp check. Guid appears in both the values and the
        /// condition.
        /// </summary>
        public void GroupResourceDataOne(GroupResource item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);
                IList<GroupResource> objLIs = m_SqlHelper.Select<GroupResource>(item.GetTableName(), dicCond);
                if (objLIs.Count() == 0)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                }
                else
                {
                    Dictionary<string, object> dicValue = new Dictionary<string, object>();
                    dicValue.Add("Name", item.Name);
                    dicValue.Add("Guid", item.Guid);
                    dicValue.Add("GroupType", item.GroupType);
                    dicValue.Add("GroupBrand", item.GroupBrand);
                    dicValue.Add("GroupDescription", item.GroupDescription);
                    dicValue.Add("UpdateTime", item.UpdateTime);
                    dicValue.Add("CreateTime", item.CreateTime);

                    Dictionary<string, object> dicUpdateCond = new Dictionary<string, object>();
                    dicUpdateCond.Add("Guid", item.Guid);
                    m_SqlHelper.BeginTransaction();
                    UpdateValue(item.GetTableName(), dicValue, dicUpdateCond);
                    m_SqlHelper.Commit();
                }
            }
        }

        /// <summary>
        /// Same unconditional upsert as GroupResourceDataOne, applied to ObjGroupResource and
        /// including Position.
        /// </summary>
        public void ObjGroupResourceDataOne(ObjGroupResource item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);
                IList<ObjGroupResource> objLIs = m_SqlHelper.Select<ObjGroupResource>(item.GetTableName(), dicCond);
                if (objLIs.Count() == 0)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                }
                else
                {
                    Dictionary<string, object> dicValue = new Dictionary<string, object>();
                    dicValue.Add("Name", item.Name);
                    dicValue.Add("Guid", item.Guid);
                    dicValue.Add("ObjGroupDescription", item.ObjGroupDescription);
                    dicValue.Add("UpdateTime", item.UpdateTime);
                    dicValue.Add("CreateTime", item.CreateTime);
                    dicValue.Add("Position", item.Position);

                    Dictionary<string, object> dicUpdateCond = new Dictionary<string, object>();
                    dicUpdateCond.Add("Guid", item.Guid);
                    m_SqlHelper.BeginTransaction();
                    UpdateValue(item.GetTableName(), dicValue, dicUpdateCond);
                    m_SqlHelper.Commit();
                }
            }
        }
               
        /// <summary>
        /// Runs one UPDATE through the helper under the lock, without starting a transaction
        /// itself. Inside the DataFill and DataOne methods it joins the caller's open transaction.
        /// Called from outside, it runs with whatever transaction state the helper currently has.
        /// </summary>
        public void UpdateValue(string tableName, Dictionary<string, object> dicData, Dictionary<string, object> dicCond)
        {
            lock (m_objSync)
            {
                m_SqlHelper.Update(tableName, dicData, dicCond);
            }
        }

        /// <summary>
        /// Locked single-row lookup. The DataOne methods treat a null result from SelectOne as "no
        /// matching row", so callers should be ready for null.
        /// </summary>
        public T SelectDataOne<T>(string tableName, Dictionary<string, object> dicWhere) where T : new()
        {
            lock (m_objSync)
            {
                return m_SqlHelper.SelectOne<T>(tableName, dicWhere);
            }
        }

        /// <summary>
        /// Deletes the rows matching dicCond, under the lock and without a transaction of its own.
        /// </summary>
        public void DeletData(string tableName, Dictionary<string, object> dicCond)
        {
            lock (m_objSync)
            {
                m_SqlHelper.Delete(tableName, dicCond);
            }
        }

        /// <summary>
        /// Override of the base class hook; it only closes the connection.
        /// </summary>
        public override void Finish()
        {
            Close();
        }
    


        /// <summary>
        /// Can be called any number of times: once the helper is closed and cleared, later calls do
        /// nothing. After it runs, every data method fails until InitDatabase opens a new helper.
        /// </summary>
        public void Close()
        {
            if (m_SqlHelper != null)
            {
                m_SqlHelper.CloseConnection();
                // Clearing the field is what makes repeated Close calls harmless, and it lets
                // InitDatabase tell that no connection is open.
                m_SqlHelper = null;
            }
        }
    }
}
