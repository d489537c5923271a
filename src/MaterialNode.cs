/*
 * Registry of MaterialNode objects keyed by their Id, one registry per node type T, reached
 * through the Singleton base of itself. Each node carries a list of materials.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace VLabGeneralAbility
{
    public partial class MaterialNode
    {
        public List<Material> materials { get; set; }    //储存游戏节点材质列表
    }

    public sealed class MaterialNodeManeger<T> : Singleton<MaterialNodeManeger<T>> where T:MaterialNode
    {
        private Dictionary<int, T> _data = new Dictionary<int, T>();

        public T Get(int id)
        {
            if (_data.ContainsKey(id))
            {
                return _data[id];
            }
            return default(T);
        }
        public T[] GetAll()
        {
            return _data.Values.ToArray();
        }
        public Dictionary<int, T> GetAllData()
        {
            return _data;
        }
        public void Add(T node)
        {
            // The first node stored for an Id is kept, and a later Add with the same Id is
            // ignored. Remove also works by Id, so it drops whatever node holds that Id.
            if (!_data.ContainsKey(node.Id))
            {
                _data[node.Id] = node;
            }
        }
        public void Remove(T node)
        {
            if (_data.ContainsKey(node.Id))
            {
                _data.Remove(node.Id);
            }
        }
        public void Clear()
        {
            _data.Clear();
        }
    }
}
