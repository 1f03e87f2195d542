using System.Collections.Generic;

/// <summary>
/// オブジェクトキャッシュマネージャー.
/// </summary>
public class ObjectCacheManager<T> where T:new()
{
    /// <summary>
    /// リスト.
    /// </summary>
    List<T> list = new List<T>();
    
    /// <summary>
    /// 使われていないオブジェクト数.
    /// </summary>
    int free;

    /// <summary>
    /// インスタンスを返す.
    /// </summary>
    public T Acquire()
    {
        // With nothing pooled this returns default(T) when that is non-null, meaning a value type,
        // and otherwise a new instance.
        if(free <= 0)
        {
            return default(T) != null ? default(T) : new T();
        }
        free--;
        return list[free];
    }

    /// <summary>
    /// リストへ返却する.
    /// </summary>
    public void Release(T item)
    {
        // Slots below free hold pooled items; the list only grows, and a returned item reuses an
        // old slot before Add is called.
        free++;
        if (free <= list.Count)
        {
            list[free - 1] = item;
        }
        else
        {
            list.Add(item);
        }
    }
    /// <summary>
    /// 容量を取得する.
    /// </summary>
    public int GetCapacity() 
    {
        // This is the list's allocated capacity, not the number of items stored.
        return (this.list.Capacity);
    }
    /// <summary>
    /// 空き容量を取得する.
    /// </summary>
    public int GetFreeObjects()
    {
        return (this.free);
    }
    /// <summary>
    /// 空にする.
    /// </summary>
    public void Clear()
    {
        this.list.Clear();
        this.free = 0;
    }
}
