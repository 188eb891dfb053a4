/*
 * The stand-in for the database provider plug-in (the real one is an Oracle plug-in whose server
 * can't be had here). It keeps the data in an SQLite file through Mono.Data.Sqlite: the base
 * class reads the rows, this class writes them with parameters, deletes them, hands out IDs and
 * keeps info values. Every table's first column is ID; a link column holds the linked object's
 * ID and the column of an owner relationship holds the owner's ID.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using Kernel;
using Kernel.Data;
using Kernel.Description;
using Mono.Data.Sqlite;

namespace SqliteDS
{
    public class SqliteProvider : CustomProvider
    {
        private const string csDataSource = "Data Source";
        private Dictionary<string, long> fLastIDs = new Dictionary<string, long>();

        public SqliteProvider(DataManager aOwner) : base(aOwner)
        {
        }

        /// <summary>The SQLite file</summary>
        public string FileName { get; set; }

        protected override string GetConnectionString()
        {
            DbConnectionStringBuilder lBuilder = new DbConnectionStringBuilder();
            lBuilder.ConnectionString = base.GetConnectionString();
            lBuilder.Add(csDataSource, FileName);
            return lBuilder.ConnectionString;
        }

        protected override void SetConnectionString(string aValue)
        {
            DbConnectionStringBuilder lBuilder = new DbConnectionStringBuilder();
            lBuilder.ConnectionString = aValue;
            object lFile;
            FileName = lBuilder.TryGetValue(csDataSource, out lFile) ? (string)lFile : null;
        }

        protected override bool GetConnected()
        {
            return fConnection != null;
        }

        protected override void SetConnected(bool aValue)
        {
            if (aValue)
            {
                SqliteConnection lConnection = new SqliteConnection("Data Source=" + FileName);
                lConnection.Open();
                fConnection = lConnection;
                fCommand = fConnection.CreateCommand();
                fLastIDs.Clear();
            }
            else
            {
                Dispose();
                fCommand = null;
                fConnection = null;
            }
        }

        public override void Dispose()
        {
            if (fCommand == null)
                return;
            base.Dispose();
        }

        public override Type ConnectionOptions()
        {
            return typeof(SqliteConnectionOptions);
        }

        protected override object GetValue(int aIndex, Type aType)
        {
            if (fReader.IsDBNull(aIndex))
                return null;
            if (aType == typeof(double))
                return fReader.GetDouble(aIndex);
            object lValue = fReader.GetValue(aIndex);
            if (typeof(BinaryData).IsAssignableFrom(aType) || aType.IsInstanceOfType(lValue))
                return lValue;
            return Convert.ChangeType(lValue, aType, CultureInfo.InvariantCulture);
        }

        private DbCommand Prepare(string aSQL, params object[] aValues)
        {
            fCommand.CommandText = aSQL;
            fCommand.Parameters.Clear();
            for (int i = 0; i < aValues.Length; i++)
                fCommand.Parameters.Add(new SqliteParameter("@p" + i, aValues[i] ?? DBNull.Value));
            return fCommand;
        }

        protected override void InternalSaveData(DMObject aObject)
        {
            List<string> lColumns = new List<string>();
            List<object> lValues = new List<object>();
            foreach (Kernel.Description.Attribute lAttr in aObject.Descriptor.Attributes)
                if (!lAttr.Calculated && lAttr.Column != string.Empty)
                {
                    lColumns.Add(lAttr.Column);
                    object lValue = aObject.GetValue(lAttr, true);
                    lValues.Add(lValue is BinaryData ? (lValue as BinaryData).GetArray() : lValue);
                }
            foreach (RelationShip lRS in aObject.Descriptor.inRS)
                if (lRS.RoleType == eRoleType.Link && lRS.DataType != eDataType.Calculated && lRS.Column != string.Empty)
                {
                    lColumns.Add(lRS.Column);
                    long lID = aObject.GetLink(lRS).ObjectID;
                    lValues.Add(lID == -1 ? null : (object)lID);
                }
            if (aObject.Owner != null && aObject.List.Descriptor.Column != string.Empty)
            {
                lColumns.Add(aObject.List.Descriptor.Column);
                lValues.Add(aObject.Owner.ID);
            }
            lValues.Add(aObject.ID);

            string lSQL;
            if (aObject.Status == eObjectStatus.New)
            {
                string lNames = "", lParams = "";
                for (int i = 0; i < lColumns.Count; i++)
                {
                    lNames += lColumns[i] + ", ";
                    lParams += "@p" + i + ", ";
                }
                lSQL = string.Format("insert into {0} ({1}ID) values ({2}@p{3})", aObject.Descriptor.FullTableName, lNames, lParams, lColumns.Count);
            }
            else
            {
                string lSet = "";
                for (int i = 0; i < lColumns.Count; i++)
                    lSet += (i > 0 ? ", " : "") + lColumns[i] + " = @p" + i;
                lSQL = string.Format("update {0} set {1} where ID = @p{2}", aObject.Descriptor.FullTableName, lSet, lColumns.Count);
            }
            Prepare(lSQL, lValues.ToArray()).ExecuteNonQuery();
        }

        protected override void InternalDeleteData(DMObject aObject)
        {
            DeleteRow(aObject.Descriptor, aObject.ID);
        }

        /// <summary>
        /// Deletes the rows owned by the row first, then the row itself unless a link column of
        /// another row still points at it
        /// </summary>
        private void DeleteRow(Entity aEntity, long aID)
        {
            foreach (RelationShip lRS in aEntity.outRS)
            {
                if (lRS.Column == string.Empty || lRS.DataType == eDataType.Calculated)
                    continue;
                string lTable = lRS.Entity_2.FullTableName;
                if (lRS.RoleType == eRoleType.Owner)
                {
                    List<long> lChilds = new List<long>();
                    using (DbDataReader lReader = Prepare(string.Format("select ID from {0} where {1} = @p0", lTable, lRS.Column), aID).ExecuteReader())
                        while (lReader.Read())
                            lChilds.Add(Convert.ToInt64(lReader.GetValue(0)));
                    foreach (long lChild in lChilds)
                        DeleteRow(lRS.Entity_2, lChild);
                }
                else if (Convert.ToInt64(Prepare(string.Format("select count(*) from {0} where {1} = @p0", lTable, lRS.Column), aID).ExecuteScalar()) > 0)
                    throw new ChildsRecordsFoundExcepton(string.Format("{0} rows still refer to it through {1}", lTable, lRS.Column), lRS.Column);
            }
            Prepare(string.Format("delete from {0} where ID = @p0", aEntity.FullTableName), aID).ExecuteNonQuery();
        }

        /// <summary>IDs are unique in the table, also among objects handed out and not yet saved</summary>
        public override long GetNextID(DMObject aObject)
        {
            string lTable = aObject.Descriptor.FullTableName;
            object lMax = Prepare(string.Format("select max(ID) from {0}", lTable)).ExecuteScalar();
            long lID = lMax is DBNull || lMax == null ? 0 : Convert.ToInt64(lMax);
            long lLast;
            if (fLastIDs.TryGetValue(lTable, out lLast))
                lID = Math.Max(lID, lLast);
            fLastIDs[lTable] = ++lID;
            return lID;
        }

        private void CreateInfoTable()
        {
            Prepare("create table if not exists KERNEL_INFO (CODE text primary key, DATA blob)").ExecuteNonQuery();
        }

        protected override bool GetInfo(string aCode, Stream aData)
        {
            CreateInfoTable();
            object lData = Prepare("select DATA from KERNEL_INFO where CODE = @p0", aCode).ExecuteScalar();
            if (lData == null)
                return false;
            if (lData is byte[])
                aData.Write((byte[])lData, 0, ((byte[])lData).Length);
            return true;
        }

        protected override void SetInfo(string aCode, Stream aData)
        {
            byte[] lData = new byte[aData.Length - aData.Position];
            aData.Read(lData, 0, lData.Length);
            CreateInfoTable();
            Prepare("insert or replace into KERNEL_INFO (CODE, DATA) values (@p0, @p1)", aCode, lData).ExecuteNonQuery();
        }
    }
}
