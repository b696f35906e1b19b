/*
 * Pools reusable T objects in a LinkedList of free nodes. Allocate detaches the first node and
 * hands it out, and Deallocate puts a node or value back at the end, so items are reused in
 * first-in first-out order. When the pool runs dry, it either grows by GrowSize new items or
 * returns null, depending on CanGrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gauntlet
{
    /// <summary>
    /// LinkedListPool
    /// </summary>
    public class LinkedListPool<T> where T : new()
    {
        /// <summary>
        /// プール済みインスタンスリスト
        /// </summary>
        private LinkedList<T> freeNodes;

        /// <summary>
        /// リストが不足したときに成長を許可するかどうか
        /// </summary>
        public bool CanGrow { get; set; }

        /// <summary>
        /// リストを伸ばすサイズ（CanGrow = falseの場合は無視される）
        /// </summary>
        public int GrowSize { get; set; }

        /// <summary>
        /// コンストラクタ LinkedListPool
        /// </summary>
        /// <param name="capacity">プール済みインスタンスリストの初期容量</param>
        public LinkedListPool(int capacity)
        {
            this.freeNodes = new LinkedList<T>();
            // プール済みインスタンスリストの初期化
            for (int i = 0; i < capacity; i++)
            {
                // Every slot is filled with a new T up front, so allocating within capacity
                // creates no objects.
                T tmp = new T();
                this.freeNodes.AddLast(tmp);
            }	
        }

        /// <summary>
        /// コンストラクタ LinkedListPool
        /// </summary>
        /// <param name="collection">プール済みインスタンスリストの初期コレクション</param>
        public LinkedListPool(IEnumerable<T> collection)
        {
            this.freeNodes = new LinkedList<T>(collection);
        }

        /// <summary>
        /// Allocate
        /// </summary>
        /// <returns>取り出した要素のノード</returns>
        public LinkedListNode<T> Allocate()
        {
            // プールリストが空の時
            if (this.freeNodes.Count <= 0)
            {
                // 成長を許可する
                if (this.CanGrow)
                {
                    // GrowSizeが0以下であるとき
                    if (this.GrowSize <= 0)
                    {
                        // With CanGrow on and the pool empty, a GrowSize of zero or less throws
                        // rather than returning null.
                        throw new InvalidOperationException("GrowSizeはゼロ以上にしてください");
                    }
                    
                    // 要素追加
                    for (int i = 0; i < GrowSize; i++)
                    {
                        T newItem = new T();
                        this.freeNodes.AddLast(newItem);
                    }
                }
                else
                {
                    // 何もない
                    return null;
                }
            }
            
            // 取り出し
            LinkedListNode<T> node = this.freeNodes.First;
            // The returned node is detached from freeNodes, so the caller may hold it or pass it
            // back unchanged to Deallocate(node).
            this.freeNodes.RemoveFirst();

            return node;
        }

        /// <summary>
        /// Deallocate
        /// </summary>
        /// <param name="node">キャンセルする要素</param>
        public void Deallocate(LinkedListNode<T> node)
        {
            this.freeNodes.AddLast(node);
        }

        /// <summary>
        /// Deallocate
        /// </summary>
        /// <param name="value">キャンセルする要素</param>
        public void Deallocate(T value)
        {
            // Find compares using T's default equality. A value already in the pool is not added
            // again, so returning the same value twice keeps only one copy.
            LinkedListNode<T> node = this.freeNodes.Find(value);
            if (node == null)
            {
                this.freeNodes.AddLast(value);
            }
        }
    }
}
