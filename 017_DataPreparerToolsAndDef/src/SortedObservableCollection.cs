using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DataPreparerToolsAndDef
{
/// <summary>
/// SortedObservableCollection
/// Neuer Eintrag wird automatisch richtig eingefügt. Keine doppelten Einträge möglich
/// vgl. http://stackoverflow.com/questions/3382049/generic-list-displaying-its-sorted-all-the-time
/// </summary>
/// <typeparam name="T"></typeparam>
public class SortedObservableCollection<T> : ObservableCollection<T> where T : IComparable
{
    /// <summary>
    /// The index passed in is ignored, and the item is placed in front of the first element that
    /// compares greater, which keeps the list sorted ascending.
    /// </summary>
    protected override void InsertItem(int index, T item)
    {
        //Nur das in basis übernehmen, was ansonsten nicht der Comparer machen kann, z.b. wirft Exception bei doppelten Eintrag!
        for (int i = 0; i < Count; i++)
        {
            switch (Math.Sign(this[i].CompareTo(item)))
            {
                case 0:
                    // Equal items are rejected with an exception, so Add on an item already
                    // present fails.
                    throw new InvalidOperationException("Cannot insert duplicated items");
                case +1:
                    base.InsertItem(i, item);
                    return;
                case -1:
                    continue;
            }
        }
        base.InsertItem(Count, item);
    }
}
}
