/*
 * Keeps a registry of named cursor styles, each with an integer id and a priority, and decides
 * which one Unity's hardware cursor shows. The constructor reads name-to-value pairs from an XML
 * file under the streaming assets folder and registers each one. Callers then either force a style
 * with SetCursor or add and remove requester ids per style. AddInstanceId, RemoveInstanceId and
 * DeleteCursor each re-run OnCursorStyleChange, which picks the highest-priority style that still
 * has a requester. lastStyle holds the name last applied, so repeats are skipped and change
 * listeners get the old and new names. The class also carries static random-number helpers built
 * on one shared cryptographic generator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace VLabGeneralAbility
{
	public class CursorStyleManager
	{
		/// <summary>
		/// Created lazily on first read. The constructor also assigns the static field, so any
		/// direct `new CursorStyleManager()` replaces the current singleton.
		/// </summary>
		public static CursorStyleManager Instance { get { return instance ?? (instance = new CursorStyleManager()); } set { instance = value; } }
		public Dictionary<string, int> CursorTypeDic { get { return cursorTypeDic; } }
		public Dictionary<int, CursorStyle> CursorStyleDic { get { return cursorStyleDic; } }

		/// <summary>
		/// Name of the style last applied to the cursor; it stays empty until a style is first
		/// shown. SetCursor and SetCursorStyle compare against it to skip reapplying the same
		/// style.
		/// </summary>
		private string lastStyle = string.Empty;
		/// <summary>
		/// Hotspot handed to Cursor.SetCursor, (8, 8) by default; SetHotspot changes it only for
		/// later applications.
		/// </summary>
		private Vector2 hostSpot = Vector2.one * 8;
		/// <summary>
		/// Next id to hand out. Ids grow from 0 and are not reused after DeleteCursor.
		/// </summary>
		private int curIndex = 0;

		private static CursorStyleManager instance;
		private readonly static string cursorConfigPath = "Config/Common/CursorStyleConfig.xml";
		/// <summary>
		/// Only needed while LoadConfig runs; it is set to null afterwards.
		/// </summary>
		private Dictionary<string, string> cursorConfigDic;
		private Dictionary<string, int> cursorTypeDic;
		private Dictionary<int, CursorStyle> cursorStyleDic;
		/// <summary>
		/// Style id mapped to the set of requester ids currently asking for that style; a style
		/// whose set is empty is ignored when choosing the cursor.
		/// </summary>
		private Dictionary<int, HashSet<int>> styleInstanceIds;

		public Action<string, string> OnCursorChangeAction = null;

		/// <summary>
		/// The dictionaries must exist before LoadConfig, because registration writes into them.
		/// </summary>
		public CursorStyleManager()
		{
			instance = this;
			cursorTypeDic = new Dictionary<string, int>();
			cursorStyleDic = new Dictionary<int, CursorStyle>();
			styleInstanceIds = new Dictionary<int, HashSet<int>>();
			cursorConfigDic = new Dictionary<string, string>();

			LoadConfig();
		}

		private void LoadConfig()
		{
			string path = System.IO.Path.Combine(Application.streamingAssetsPath, cursorConfigPath);
			// If the file is missing, the config dictionary stays empty and no style is
			// registered.
			if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(path))
			{
				GetConfigs(path, ref cursorConfigDic);
			}
			if (cursorConfigDic.Count > 0)
			{
				foreach (KeyValuePair<string, string> kv in cursorConfigDic)
				{
					// Each value must have the form path|priority; for example "Cursors/hand|2"
					// registers path "Cursors/hand" with priority 2.
					string[] res = kv.Value.Split('|');
					// RigisterCursor silently returns -1 for a duplicate name, an empty path or a
					// negative priority, so such entries are dropped.
					RigisterCursor(kv.Key, res[0], int.Parse(res[1]));
				}
			}
			cursorConfigDic = null;
		}

		/// <summary>
		/// Deserializes the CursorStyles XML and refills dict keyed by each entry's name attribute.
		/// For a repeated name the first entry is kept, and later ones are logged and skipped.
		/// </summary>
		private void GetConfigs(string configPath, ref Dictionary<string, string> dict)
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(CursorStyles));
			XmlReader xmlReader = XmlReader.Create(configPath);
			CursorStyles configs = xmlSerializer.Deserialize(xmlReader) as CursorStyles;
			xmlReader.Close();
			if (dict != null)
			{
				dict.Clear();
				foreach (var item in configs.Styles)
				{
					if (dict.ContainsKey(item.Name))
					{
						Debug.LogError(string.Format("加载配置 {0} , Name = {1} 重复，请检查资源！", configPath, item.Name));
						continue;
					}
					dict.Add(item.Name, item.CursorPath);
				}
			}
		}

		/// <summary>
		/// 注册鼠标样式
		/// </summary>
		public int RigisterCursor(string _name, string _path, int _priority)
		{
			// -1 signals rejection; callers get no exception.
			if (CursorTypeDic.ContainsKey(_name) || string.IsNullOrEmpty(_path) || _priority < 0)
				return -1;
			// Post-increment, so the first registered style gets id 0, the next 1, and so on.
			int id = curIndex++;
			CursorStyle style = new CursorStyle(id, _name, _path, _priority);
			CursorTypeDic.Add(_name, id);
			CursorStyleDic.Add(id, style);
			return id;
		}

		/// <summary>
		/// 删除鼠标样式
		/// </summary>
		/// <param name="_name"></param>
		public bool DeleteCursor(string _name)
		{
			if (!CursorTypeDic.ContainsKey(_name))
				return false;
			return DeleteCursor(CursorTypeDic[_name]);
		}

		/// <summary>
		/// 删除鼠标样式
		/// </summary>
		/// <param name="_id"></param>
		public bool DeleteCursor(int _id)
		{
			if (!CursorStyleDic.ContainsKey(_id))
				return false;
			// Drops the name, the style and its requester set together, so the three maps stay
			// consistent, then re-runs the selection over the remaining requesters.
			CursorTypeDic.Remove(CursorStyleDic[_id].name);
			CursorStyleDic.Remove(_id);
			if (styleInstanceIds.ContainsKey(_id))
			{
				styleInstanceIds.Remove(_id);
			}
			OnCursorStyleChange();
			return true;
		}

		/// <summary>
		/// 设置鼠标样式
		/// </summary>
		/// <param name="_name"></param>
		public void SetCursor(string _name)
		{
			if (!CursorTypeDic.ContainsKey(_name))
				return;
			// Checked by name before the id lookup, so re-requesting the shown style costs
			// nothing.
			if (_name == lastStyle)
			{
				return;
			}
			SetCursor(CursorTypeDic[_name]);
		}

		/// <summary>
		/// 设置鼠标样式
		/// </summary>
		/// <param name="_id"></param>
		public void SetCursor(int _id)
		{
			if (!CursorStyleDic.ContainsKey(_id))
				return;
			if (CursorStyleDic[_id].name == lastStyle)
			{
				return;
			}
			// Clearing every request makes the forced style the only one with a requester, so it
			// wins whatever its priority. It stays until requesters are added again; AddInstanceId
			// already runs the selection, so the call after it finds nothing left to change.
			styleInstanceIds.Clear();
			AddInstanceId(_id, 0);
			OnCursorStyleChange();
			lastStyle = CursorStyleDic[_id].name;
		}

		/// <summary>
		/// 设置鼠标在物体内
		/// </summary>
		/// <param name="_trans"></param>
		/// <param name="_name"></param>
		public int SetCursorInObj(Transform _trans, string _name)
		{
			// Adds a new BaseCursorObj each call, even if the object already has one.
			BaseCursorObj cursor = _trans.gameObject.AddComponent<BaseCursorObj>();
			cursor.ChangeStyle(_name);
			return cursor.GetID();
		}

		/// <summary>
		/// 设置鼠标在物体内
		/// </summary>
		/// <param name="_trans"></param>
		/// <param name="_id"></param>
		public int SetCursorInObj(Transform _trans, int _id)
		{
			BaseCursorObj cursor = _trans.gameObject.AddComponent<BaseCursorObj>();
			cursor.ChangeStyle(_id);
			return cursor.GetID();
		}

		/// <summary>
		/// 设置带操作的鼠标样式在物体内
		/// </summary>
		/// <param name="_trans"></param>
		/// <param name="_begin">进入物体鼠标样式名称</param>
		/// <param name="_operate">操作物体鼠标样式名称</param>
		/// <param name="_end">离开物体鼠标样式名称</param>
		/// <returns>操作物体ID</returns>
		public BaseOperateCursorObj SetCursorInOperateObj(Transform _trans, string _begin, string _operate, string _end)
		{
			BaseOperateCursorObj _opbj = _trans.gameObject.AddComponent<BaseOperateCursorObj>();
			_opbj.SetOperateCursor(_begin, _operate, _end);
			return _opbj;
		}	

        /// <summary>
        /// 设置带操作的鼠标样式在物体内
        /// </summary>
        /// <param name="_trans"></param>
        /// <param name="_begin">进入物体鼠标样式名称</param>
        /// <param name="_operate">操作物体鼠标样式名称</param>
        /// <param name="_end">离开物体鼠标样式名称</param>
        /// <returns>操作物体ID</returns>
        public BaseOperateCursorObj SetCursorInOperateObj(Transform _trans, int _begin, int _operate, int _end)
		{
			BaseOperateCursorObj _opbj = _trans.gameObject.AddComponent<BaseOperateCursorObj>();
			_opbj.SetOperateCursor(_begin, _operate, _end);
			return _opbj;
		}

		/// <summary>
		/// 设置鼠标点击的中心点
		/// </summary>
		/// <param name="_x"></param>
		/// <param name="_y"></param>
		public void SetHotspot(float _x, float _y)
		{
			// The new hotspot is not reapplied to the cursor now on screen.
			hostSpot = new Vector2(_x, _y);
		}

		/// <summary>
		/// 检查鼠标样式是否存在
		/// </summary>
		/// <param name="_name"></param>
		/// <returns></returns>
		public bool CheckStyleExit(string _name)
		{
			return CursorTypeDic.ContainsKey(_name);
		}

		/// <summary>
		/// 增加鼠标样式切换委托
		/// action(string lastStyle, string curStyle)
		/// </summary>
		public void AddCursorChangeAction(Action<string, string> _action)
		{
			// Listeners are invoked from SetCursorStyle with (previous name, new name); the
			// previous name is empty for the first style shown.
			OnCursorChangeAction += _action;
		}

		/// <summary>
		/// 移除鼠标样式切换委托
		/// </summary>
		/// <param name="_action"></param>
		public void RemoveCursorChangeAction(Action<string, string> _action)
		{
			OnCursorChangeAction -= _action;
		}

		public Texture2D GetCursorTexture2D(string _name)
		{
			if (!CursorTypeDic.ContainsKey(_name))
				return null;
			return GetCursorTexture2D(CursorTypeDic[_name]);
		}

		public Texture2D GetCursorTexture2D(int _id)
		{
			if (!CursorStyleDic.ContainsKey(_id))
				return null;
			return CursorStyleDic[_id].cursorTex;
		}

		/// <summary>
		/// Set semantics: adding the same requester twice counts once. The set is created on first
		/// use for a style id.
		/// </summary>
		public void AddInstanceId(int _styleID, int _instanceId)
		{
			if (styleInstanceIds == null)
				return;
			if (!styleInstanceIds.ContainsKey(_styleID))
				styleInstanceIds.Add(_styleID, new HashSet<int>());
			styleInstanceIds[_styleID].Add(_instanceId);
			OnCursorStyleChange();
		}

		public void RemoveInstanceId(int _styleID, int _instanceId)
		{
			if (styleInstanceIds == null || !styleInstanceIds.ContainsKey(_styleID))
				return;
			// The emptied set stays in the map, so the next selection still runs and, with no
			// requester left anywhere, falls back to id 0.
			styleInstanceIds[_styleID].Remove(_instanceId);
			OnCursorStyleChange();
		}

		public void RemoveInstanceId(int[] styleIDs, int instanceId)
		{
			// A null or empty array does nothing and triggers no reselection. Otherwise all
			// removals happen first, then a single selection.
			if (!(styleInstanceIds != null && styleIDs != null) || styleIDs.Length <= 0)
				return;
			for (int i = 0; i < styleIDs.Length; i++)
			{
				if (styleInstanceIds.ContainsKey(styleIDs[i]))
					styleInstanceIds[styleIDs[i]].Remove(instanceId);
			}
			OnCursorStyleChange();
		}

		private void OnCursorStyleChange()
		{
			// With no entry at all (for example before any request) the cursor is left untouched.
			if (styleInstanceIds.Count <= 0)
				return;
			// Starts below every priority, so a requested priority-0 style can win; with no request
			// styleID stays 0, the first registered id.
			int priority = -1;
			int styleID = 0;
			foreach (var id in styleInstanceIds)
			{
				if (id.Value.Count > 0)
				{
					// Strict > means a later style of equal priority does not replace the earlier
					// one. Example: style 1 (priority 2, requesters {5}), style 3 (priority 4,
					// empty), style 2 (priority 1, {7}) → style 1 wins.
					if (CursorStyleDic[id.Key].priority > priority)
					{
						priority = CursorStyleDic[id.Key].priority;
						styleID = id.Key;
					}
				}
			}
			SetCursorStyle(styleID);
		}

		private void SetCursorStyle(int _id)
		{
			// Unknown ids and the style already shown are ignored.
			if (!CursorStyleDic.ContainsKey(_id) || CursorStyleDic[_id].name == lastStyle)
				return;
			Cursor.SetCursor(GetCursorTexture2D(_id), hostSpot, GetCursorMode());
			// Listeners get lastStyle before it is overwritten on the next line, which is why
			// notifying comes first.
			OnCursorChangeAction?.Invoke(lastStyle, CursorStyleDic[_id].name);
			lastStyle = CursorStyleDic[_id].name;
		}

		/// <summary>
		/// A style whose texture finished loading after it was shown gets that texture now.
		/// </summary>
		internal static void OnCursorTexLoaded(CursorStyle _style)
		{
			// Reads the field rather than Instance, so no manager is created here. The texture is
			// applied only if the style is still registered and is the one currently shown;
			// ContainsValue scans every style.
			if (instance != null && instance.CursorStyleDic.ContainsValue(_style) && _style.name == instance.lastStyle)
				Cursor.SetCursor(_style.cursorTex, instance.hostSpot, instance.GetCursorMode());
		}

		private CursorMode GetCursorMode()
		{
			// Every application uses CursorMode.Auto.
			return CursorMode.Auto;
		}

		/// <summary>
		/// Expected XML: a CursorStylesConfig root holding a CursorStyles list of CursorStyle
		/// elements, each with a name attribute and the path|priority text.
		/// </summary>
		[XmlRoot("CursorStylesConfig")]
		public class CursorStyles
		{
			[XmlArray("CursorStyles"), XmlArrayItem("CursorStyle")]
			public Style[] Styles { get; set; }
		}

		[XmlRoot("CursorStyle")]
		public class Style
		{
			[XmlAttribute("name")]
			public string Name { get; set; }
			[XmlText]
			public string CursorPath { get; set; }
		}

		/// <summary>
		/// One generator and one 1000-byte buffer shared by all Next overloads. Each call refills
		/// the whole buffer but reads only its first four bytes.
		/// </summary>
		static RNGCryptoServiceProvider rngp = new RNGCryptoServiceProvider();
		static byte[] rb = new byte[1000];
		/// <summary>
		/// 随机数 32位正整数
		/// </summary>
		/// <returns></returns>
		public static int Next()
		{
			rngp.GetBytes(rb);
			int value = BitConverter.ToInt32(rb, 0);
			// Negative draws are negated, so the result is normally non-negative.
			if (value < 0) value = -value;
			return value;
		}

		/// <summary>
		/// 根据最大值生成随机数 左触min 右-max
		/// </summary>
		/// <param name="max"></param>
		/// <returns></returns>
		public static int Next(int max)
		{
			rngp.GetBytes(rb);
			int value = BitConverter.ToInt32(rb, 0);
			// The remainder keeps the sign of the raw value, so it is taken before negating.
			// Example: raw -13, max 5 → -13 % 6 = -1 → 1, giving a result in 0..max.
			value %= (max + 1);
			if (value < 0) value = -value;
			return value;
		}

		/// <summary>
		/// 生成指定范围的随机数
		/// </summary>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static int Next(int min, int max)
		{
			// Shifts Next(max - min) into range, so both ends are inclusive. Example: min 3, max 7
			// → Next(4) gives 0..4 → 3..7.
			int value = Next(max - min) + min;
			return value;
		}
	}
}
