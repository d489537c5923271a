/*
 * Keeps one shared registry of light-path engines keyed by a string id, and a table of refractive
 * indices for each medium and light colour. The constructor subscribes to three global display
 * messages. Each message's bool payload is pushed to every registered engine. A newly registered
 * engine first gets the current global setting values for angles, reflected light and direction.
 * Refraction lookups go through a nested per-medium table that maps each colour to an index.
 */
using Autofac;
using LabFramework;
using RalvoRo.LabEvent;
using RalvoRo.LabFramework;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using VLabMechanicEngine;

namespace VLabGeneralAbility.LitComp {
    public class LitEngineManager : IMsgReceiver {
        private static LitEngineManager instance;
        /// <summary>
        /// Created on first access if nothing has been assigned. The setter can swap in another
        /// instance, which then replaces the one every caller sees.
        /// </summary>
        public static LitEngineManager Instance { get { if (instance == null)instance = new LitEngineManager(); return instance; } set { instance = value; } }

        private Dictionary<LitUtils.MediumType, Refraction> refractionDic = new Dictionary<LitUtils.MediumType, Refraction>();
        private Dictionary<string, LitEngine> litEngineDic = new Dictionary<string, LitEngine>();

        public LitEngineManager() {
            //全局设置
            this.RegisterMsgLabAction("DisplayAngle", OnGlobalUISettingDisplayAngle);
            this.RegisterMsgLabAction("ReflectedLight", OnGlobalUISettingReflectedLight);
            this.RegisterMsgLabAction("DirectionPath", OnGlobalUISettingDirectionPath);

            //初始化光线颜色折射率对照表
            Refraction glass = new Refraction(
                1.625f,
                1.631f,
                1.642f,
                1.640f,
                1.647f,
                1.661f,
                1.666f,
                1.670f,
                1.673f,
                1.675f
                );
            // The ten arguments run from red to purple, so the index rises slightly toward the
            // violet end, for example 1.331 for red up to 1.343 for purple.
            Refraction water = new Refraction(
                1.331f,
                1.332f,
                1.333f,
                1.334f,
                1.335f,
                1.336f,
                1.337f,
                1.338f,
                1.340f,
                1.343f
                );
            Refraction sanLingJingYi = new Refraction(
                1.31f,
                1.418f,
                1.517f,
                1.572f,
                1.601f,
                1.729f,
                1.8014f,
                1.88f,
                1.965f,
                2.109f
                );

            // Every colour gets 1.5, so beams of different colours bend alike in this medium and
            // do not split apart.
            Refraction changFangXingJingGuangDing = new Refraction(
                1.5f,
                1.5f,
                1.5f,
                1.5f,
                1.5f,
                1.5f,
                1.5f,
                1.5f,
                1.5f,
                1.5f
                );

            // As with the previous medium, one index for all colours means no colour separation.
            Refraction wanQuYiJian = new Refraction(
                1.489f,
                1.489f,
                1.489f,
                1.489f,
                1.489f,
                1.489f,
                1.489f,
                1.489f,
                1.489f,
                1.489f
                );

            // Dictionary.Add throws on a repeated key, so each MediumType may appear only once in
            // this list.
            refractionDic.Add(LitUtils.MediumType.Glass, glass);
            refractionDic.Add(LitUtils.MediumType.Water, water);
            refractionDic.Add(LitUtils.MediumType.SanLingJing, sanLingJingYi);
            refractionDic.Add(LitUtils.MediumType.ChangFangXing, changFangXingJingGuangDing);
            refractionDic.Add(LitUtils.MediumType.WanQuGuiDao, wanQuYiJian);
        }

        //全局设置
        void OnGlobalUISettingDisplayAngle(string _str, object _obj) {
            // The payload must be a boxed bool; any other object makes the cast throw.
            ShowAngle((bool)_obj);
        }

        void OnGlobalUISettingReflectedLight(string _str, object _obj) {
            ShowReflect((bool)_obj);
        }

        void OnGlobalUISettingDirectionPath(string _str, object _obj) {
            ShowDirection((bool)_obj);
        }

        //获得某种物质颜色的折射率
        public float GetRefraction(LitUtils.MediumType _medium, LitUtils.LitColorType _color) {
            // An unlisted medium yields the sentinel -1 rather than an exception. A listed medium
            // with an unlisted colour still throws inside getRefraction. Example: Water with RED
            // returns 1.331, and Water with WHITE returns its yellow value, 1.333.
            if (refractionDic.ContainsKey(_medium))
                return refractionDic[_medium].getRefraction(_color);
            else
                return -1f;
        }

        //注册光路引擎
        public void RigisterLitEngine(string _guid, LitEngine _litEngine) {
            // Registering an id again replaces the old engine instead of throwing from Add.
            if (litEngineDic.ContainsKey(_guid)) {
                litEngineDic.Remove(_guid);
            }
            litEngineDic.Add(_guid, _litEngine);

            //根据全局设置显示
            IGlobalSetting _globalSetting = DependencyInjection.Container.Resolve<IGlobalSetting>();
            ShowAngle(_litEngine, (bool)_globalSetting.GetValue("XianShiJiaoDu"));
            ShowReflect(_litEngine, (bool)_globalSetting.GetValue("XianShiFanSheGuangXian"));
            ShowDirection(_litEngine, (bool)_globalSetting.GetValue("XianShiGuangLuFangXiang"));
        }

        //移除光路引擎
        public void UnrigisterLitEngine(string _guid) {
            // An unknown id is ignored.
            if (litEngineDic.ContainsKey(_guid)) {
                litEngineDic[_guid] = null;
                litEngineDic.Remove(_guid);
            }
        }

        public void ShowReflect(bool _t) {
            // The loop only sets properties on the engines and never adds or removes entries, so
            // the dictionary can be enumerated safely while it runs.
            foreach (KeyValuePair<string, LitEngine> item in litEngineDic) {
                ShowReflect(item.Value, _t);
            }
        }

        /// <summary>
        /// A null entry is skipped, so a null engine can be registered without breaking the
        /// broadcasts.
        /// </summary>
        void ShowReflect(LitEngine _litEngine, bool _t) {
            if (_litEngine != null)
                _litEngine.ShowReflect = _t;
        }

        public void ShowRefract(bool _t) {
            foreach (KeyValuePair<string, LitEngine> item in litEngineDic) {
                ShowRefract(item.Value, _t);
            }
        }

        void ShowRefract(LitEngine _litEngine, bool _t) {
            if (_litEngine != null)
                _litEngine.ShowRefract = _t;
        }

        public void ShowAngle(bool _t) {
            foreach (KeyValuePair<string, LitEngine> item in litEngineDic) {
                ShowAngle(item.Value, _t);
            }
        }

        void ShowAngle(LitEngine _litEngine, bool _t) {
            if (_litEngine != null)
                _litEngine.ShowAngle = _t;
        }

        public void ShowDirection(bool _t) {
            foreach (KeyValuePair<string, LitEngine> item in litEngineDic) {
                ShowDirection(item.Value, _t);
            }
        }

        void ShowDirection(LitEngine _litEngine, bool _t) {
            if (_litEngine != null)
                _litEngine.ShowDirection = _t;
        }

        /// <summary>
        /// Unlike reflect, angle and direction, the normal display is not restored from global
        /// settings when an engine registers.
        /// </summary>
        public void ShowNormal(bool _t) {
            foreach (KeyValuePair<string, LitEngine> item in litEngineDic) {
                ShowNormal(item.Value, _t);
            }
        }

        void ShowNormal(LitEngine _litEngine, bool _t) {
            if (_litEngine != null)
                _litEngine.ShowNormal = _t;
        }

        public class Refraction {
            /// <summary>
            /// Holds eleven entries: the ten colours passed in and WHITE.
            /// </summary>
            private Dictionary<LitUtils.LitColorType, float> colorRefraction = new Dictionary<LitUtils.LitColorType, float>();

            public Refraction(float _RED, float _ORANGE, float _YELLOW, float _YELLOW_GREEN, float _GREEN, float _BLUE_GREEN, float _CYAN, float _BLUE, float _INDIGO, float _PURPLE) {
                colorRefraction.Add(LitUtils.LitColorType.RED, _RED);
                colorRefraction.Add(LitUtils.LitColorType.ORANGE, _ORANGE);
                colorRefraction.Add(LitUtils.LitColorType.YELLOW, _YELLOW);
                colorRefraction.Add(LitUtils.LitColorType.YELLOW_GREEN, _YELLOW_GREEN);
                colorRefraction.Add(LitUtils.LitColorType.GREEN, _GREEN);
                colorRefraction.Add(LitUtils.LitColorType.BLUE_GREEN, _BLUE_GREEN);
                colorRefraction.Add(LitUtils.LitColorType.CYAN, _CYAN);
                colorRefraction.Add(LitUtils.LitColorType.BLUE, _BLUE);
                colorRefraction.Add(LitUtils.LitColorType.INDIGO, _INDIGO);
                colorRefraction.Add(LitUtils.LitColorType.PURPLE, _PURPLE);
                // White light is one beam of its own and takes the index quoted at the yellow line.
                colorRefraction.Add(LitUtils.LitColorType.WHITE, _YELLOW);
            }

            //获取该种物质的各种颜色的折射率
            public float getRefraction(LitUtils.LitColorType _type) {
                // The indexer throws KeyNotFoundException for any colour type not added in the
                // constructor.
                return colorRefraction[_type];
            }
        }
        
    }
}
