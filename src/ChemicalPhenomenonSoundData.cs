/*
 * Reads sound resource rows from a TbSound table in an SQLite database and writes rows back,
 * turning each row into a ChemicalSoundData. GetSoundData checks a static cache before querying,
 * so results are shared by every instance for the life of the process. Writes use REPLACE INTO
 * with bound parameters and leave the cache as it is, so a written row is not seen by a name that
 * is already cached.
 */
using NDVLab;
using Community.CsharpSqlite.SQLiteClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using UnityEngine;
using LitJson;

namespace VLabGeneralAbility
{
/// <summary>
/// One TbSound row. Data holds the row's JSON column, already parsed.
/// </summary>
public struct ChemicalSoundData
{
    public string ResID;
    public string Path;
    public string TypeName;
    public JsonData Data;


    public ChemicalSoundData(string resID, string typename, string path, JsonData data = null)
    {
        this.ResID = resID;
        this.TypeName = typename;
        this.Path = path;
        this.Data = data;
    }
}

public class ChemicalPhenomenonSoundData : IChemicalPhenomenonSoundDataRead,IChemicalPhenomenonSoundDataSave
{
    /// <summary>
    /// Keyed by sound name only, so the type name used in the first lookup for a name decides what
    /// later lookups get. Null results are cached too, so a name that found no rows is not queried
    /// again.
    /// </summary>
    static Dictionary<string, ChemicalSoundData[]> _SoundDtatCache = new Dictionary<string, ChemicalSoundData[]>();
    string _DBPath = string.Empty;
    SQLiteQuery.SQLiteDBHelper _DBHelper = null;

    public ChemicalPhenomenonSoundData(string dbPath)
    {
        this._DBPath = dbPath;
        this._DBHelper = new SQLiteQuery.SQLiteDBHelper(_DBPath);
    }

    public ChemicalSoundData[] GetSoundData(string soundname, string typename)
    {
        ChemicalSoundData[] soundData = null;
        if (!_SoundDtatCache.TryGetValue(soundname, out soundData))
        {
            soundData = ReadData(soundname, typename);
            // Add runs only after TryGetValue missed, so a duplicate key cannot occur on this
            // path.
            _SoundDtatCache.Add(soundname, soundData);
        }

        return soundData;
    }

    public void WriteChemicalSoundData(ChemicalSoundData soundData, string ResID, string typename)
    {
        int result = WriteSoundData(soundData, ResID,typename);
    }

    /// <summary>
    /// ResID and typename come from the arguments, not from the struct; only Path and Data are
    /// taken from soundData.
    /// </summary>
    private int WriteSoundData(ChemicalSoundData soundData, string ResID, string typename)
    {
        // REPLACE INTO inserts a row, or replaces the existing one when the new row conflicts with
        // a unique key of TbSound.
        string sql = "Replace into TbSound (ResID, Path, TypeName, Data) values (@resId, @path, @typename, @data)";
        SqliteParameter[]  param = new SqliteParameter[] {
            new SqliteParameter("@resId", DbType.String),
            new SqliteParameter("@path", DbType.String),
            new SqliteParameter("@typename", DbType.String),
            new SqliteParameter("@data", DbType.String),
        };
        param[0].Value = ResID;
        param[1].Value = soundData.Path;
        param[2].Value = typename;
        // A null Data is stored as an empty JSON object "{}" rather than SQL NULL.
        param[3].Value = soundData.Data == null ? "{}" : soundData.Data.ToJson();
        return _DBHelper.ExecuteNonQuery(sql, param);
    }

    private ChemicalSoundData[] ReadData(string soundName, string Type)
    {
        DataTable dataTable = null;

        var param = new SqliteParameter[] {
            new SqliteParameter("@name", DbType.String, 20),
            new SqliteParameter("@type", DbType.String, 100)
        };
        param[0].Value = soundName;
        param[1].Value = Type;

        // TypeName is not selected, so the TypeName field of the returned items stays null.
        dataTable = _DBHelper.ExecuteDataTable("select ResID, Path, Data from TbSound where ResID=@name And TypeName = @type", param);

        if (dataTable.Rows.Count > 0)
        {
            List<ChemicalSoundData> mModelResList = new List<ChemicalSoundData>();

            foreach (DataRow dr in dataTable.Rows)
            {
                var modelRes = new ChemicalSoundData();
                // Columns are matched by name, so a column added to the select list but not
                // handled here is ignored.
                foreach (DataColumn dc in dataTable.Columns)
                {
                    if (dc.ColumnName == "ResID") { modelRes.ResID = dr[dc].ToString(); }
                    else if (dc.ColumnName == "Path") { modelRes.Path = dr[dc].ToString(); }
                    else if (dc.ColumnName == "Data")
                    {
                        // Malformed JSON in one row leaves that row's Data null instead of failing
                        // the whole read.
                        try
                        {
                            modelRes.Data = JsonMapper.ToObject(dr[dc].ToString());
                        }
                        catch (Exception)
                        {
                            modelRes.Data = null;
                        }
                    }
                }

                mModelResList.Add(modelRes);
            }

            // - 传出模型资源数组
            return mModelResList.ToArray();
        }
        else
        {
            // No matching rows gives null, not an empty array, and GetSoundData caches that null.
            return null;
        }
    }
}
}
