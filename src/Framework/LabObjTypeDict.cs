using System.Collections.Generic;
using VLabGeneralAbility;

namespace RalvoRo.LabFramework
{
    /// <summary>
    /// Lab object type ids by type name. Each type has its own non-zero id, so an object whose type was
    /// never set (0) matches none. "LabOBJ", any lab object, is the widest type, 0xFFFFFF: the
    /// charge rules use it as "no rub partner". An unknown name gives 0.
    /// </summary>
    public class LabObjTypeDict : Singleton<LabObjTypeDict>
    {
        private readonly Dictionary<string, int> _types = new Dictionary<string, int>
        {
            { "LabOBJ", 0xFFFFFF },
            { "GlassStick", 1 },
            { "RubberStick", 2 },
            { "GanYingQiDianJi", 3 },
            { "ZhenXingDaoTi", 4 },
            { "DianHeJianZuoYongLiYanShiQi", 5 },
            { "JinShuWangZhao", 6 },
            { "PingXingBanDianRongQi", 7 },
            { "DianChangXianYanShiQi", 8 },
            { "KongXinJinShuQiu", 9 },
        };

        public int Get(string typeName)
        {
            int id;
            _types.TryGetValue(typeName, out id);
            return id;
        }
    }
}
