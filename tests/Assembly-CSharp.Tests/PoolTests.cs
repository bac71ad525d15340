/*
 * Checks that each pool hands back the very object that was freed before making a new one.
 * ListPool clears returned lists and ignores lists it did not create, HeapObjectPool creates on
 * demand when empty, and the intrusive node pool starts from a preallocated count.
 */
using System.Collections.Generic;
using AssemblyCSharp;
using Xunit;

public class PoolTests
{
    [Fact]
    public void ListPoolHandsBackFreedListsEmpty()
    {
        var pool = new ListPool();
        PooledList<int> list = pool.New<int>();
        list.Add(7);
        list.Free();

        PooledList<int> again = pool.New<int>();
        // The freed list comes back as the same instance, cleared, and still tied to its pool.
        Assert.Same(list, again);
        Assert.Empty(again);
        Assert.Same(pool, again.ParentPool);
    }

    [Fact]
    public void ListPoolRefusesAListItDoesNotOwn()
    {
        var pool = new ListPool();
        var other = new ListPool();
        PooledList<string> foreign = other.New<string>();
        foreign.Add("kept");

        // The list came from another pool, so this Free leaves it alone.
        pool.Free(foreign);

        // Not cleared and not taken: the next list from this pool is a different one.
        Assert.Single(foreign);
        Assert.NotSame(foreign, pool.New<string>());
    }

    [Fact]
    public void HeapObjectPoolReusesFreedObjects()
    {
        // Capacity 0, so New has to create an object when the pool is empty.
        var pool = new HeapObjectPool<List<int>>(0);
        List<int> first = pool.New();
        Assert.NotNull(first);
        pool.Free(first);
        Assert.Same(first, pool.New());
        // The single freed object has already been handed out, so this call creates a fresh one.
        Assert.NotSame(first, pool.New());
    }

    class Node : IntrusiveLinkedListNode<Node>
    {
    }

    [Fact]
    public void IntrusiveNodePoolReusesNodes()
    {
        // Two nodes are made ahead of time, and taking one leaves one free and one in use.
        var pool = new IntrusiveLinkedListNodePool<Node>(2);
        Node a = pool.New();
        Assert.Equal(1, pool.FreeCount);
        Assert.Equal(1, pool.UsedCount);
        pool.Free(a);
        Assert.Same(a, pool.New());
    }
}
