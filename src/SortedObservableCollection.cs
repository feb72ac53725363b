/*
 * Observable collection that keeps items in ascending CompareTo order and drops any item equal to
 * one already present, for items that go in through AddSorted or Sort. AddSorted, Sort and Remove
 * take the same lock. The lock is re-entrant, so AddSorted on a collection can call the
 * single-item AddSorted and Sort while holding it. AddWithoutSorted neither orders nor locks; it
 * expects sorted, distinct input or a later call to Sort.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Miviro.SiriusConfig
  {

  public class SortedObservableCollection<T> : ObservableCollectionEx<T> where T : IComparable
    {
    object collectionLock = new object();

    public SortedObservableCollection()
      {
      }

    /// <param name="collection">Seznam, který se do SortedObservableCollection přidá.</param>
    public SortedObservableCollection(IEnumerable<T> collection)
      {
      this.Clear();
      AddSorted(collection);
      }

    /// <param name="collection">Seznam, který se do SortedObservableCollection přidá.</param>
    /// <param name="inputIsSorted">Map vstupního seznamu parametr. True - vstup je seřazen vzestupně. False- radši seřadí vstup. Zrychluje to běh aplikace</param>
    public SortedObservableCollection(IEnumerable<T> collection, bool inputIsSorted)
      {
      // With inputIsSorted true the items go in as given, with no check for order or duplicates.
      if (inputIsSorted)
        AddWithoutSorted(collection);
      else
        {
        this.Clear();
        AddSorted(collection);
        }
      }


    public void AddSorted(T item)
      {
      lock (collectionLock)
        {

        int itemsCount = this.Count;
        if (itemsCount == 0)
          {
          this.Add(item);
          return;
          }
        else
          {
          for (int i = 0; i < itemsCount; i++)
            {
            // CompareTo may return any negative or positive number, so only its sign is used. With
            // [1, 3, 5] and item 4, the two smaller items are passed and 4 is inserted before 5 at
            // index 2. An equal item is ignored, and one larger than all others is appended after
            // the loop.
            int sign = Math.Sign(this[i].CompareTo(item));
            switch (sign)
              {
              case -1:
                break;

              case 0:

                return;

              case 1:
                {
                this.InsertItem(i, item);
                return;
                }
              }
            }

          }
        this.Add(item);
        return;
        }
      }

    public void AddSorted(IEnumerable<T> collection)
      {
      lock (collectionLock)
        {
        // Above 20 items, a bulk add followed by one full sort replaces repeated linear inserts.
        // Sort also removes duplicates, so either path leaves no equal items behind.
        if (collection != null && collection.Count() > 0)
          if (collection.Count() > 20)
            {
            AddWithoutSorted(collection);
            Sort();
            return;
            }
          else
            {
            foreach (var item in collection)
              AddSorted(item);
            }
        }
      }

    public void AddWithoutSorted(IEnumerable<T> collection)
      {
      foreach (var item in collection)
        {
        this.Add(item);
        }
      }

    public void Sort()
      {
      lock (collectionLock)
        {
        // OrderBy builds a separate list, which lets the collection be cleared and refilled. Equal
        // neighbours collapse to the first one, so [3, 1, 3, 2] becomes [1, 2, 3].
        var sortedList = this.OrderBy(x => x).ToList();
        this.Clear();

        if (sortedList != null && sortedList.Count() > 0)
          {
          T old = sortedList.First();

          this.Add(old);

          foreach (var item in sortedList)
            {
            if (old.CompareTo(item) != 0)
              {
              Add(item);
              old = item;
              }
            }
          }
        }
      }


    public void Remove(IEnumerable<T> collection)
      {
      lock (collectionLock)
        {
        if (collection != null && collection.Count() > 0)
          {
          foreach (var o in collection)
            {
            // Matching uses Equals rather than CompareTo. Items not in the collection are skipped,
            // and only the first equal item is removed for each entry.
            if (this.Contains(o))
              this.Remove(o);
            }
          }
        }
      }
    }
  }
