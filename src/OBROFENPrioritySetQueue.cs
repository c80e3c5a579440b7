/*
 * A List used as a priority queue that refuses items already present, as judged by Contains, and
 * re-sorts after every insert. The item that CompareTo ranks lowest therefore sits at index 0,
 * where Dequeue and Peek read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Priority queue with the added attribute that won't allow insertion of items that already exist,
/// and sorts on insertion rather than dequeue.
/// As objects are already sorted dequeue becomes an O(1) operation.
/// </summary>
public class OBROFENPrioritySetQueue<T>: List<T> where T: IComparable
{
    public OBROFENPrioritySetQueue()
    {
    }
    
    // Enqueue ensures there are no duplicates and sorts nodes on insertion
    public bool Enqueue(T item)
    {
        if (!this.Contains(item))
        {
            this.Insert(0, item);
            // List.Sort is not stable, so items that compare equal have no guaranteed order
            // between them.
            this.Sort((a, b) => a.CompareTo((T)b));
            return true;
        }

        return false;
    }
    
    // remove first element from queue, which has been previously sorted on enqueue
    public T Dequeue()
    {
        
        // On an empty queue, Dequeue and Peek return default(T), which is null for reference
        // types, rather than throwing.
        if(this.Count > 0)
        {
            T item = this[0];
            this.RemoveAt(0);
            return item;
        }
        return default(T);
    }
    
    // return first element from queue
    public T Peek()
    {
        
        if(this.Count > 0)
        {
            T item = this[0];
            return item;
        }
        return default(T);
    }
}
