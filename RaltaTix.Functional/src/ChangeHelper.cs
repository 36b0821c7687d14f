/*
 * Computes the edits that turn the current contents of an observable collection into a target
 * list, and returns them as actions to run in order against a FastObservableCollection. Per-item
 * counts from both sides give the inserts and removals, which are applied to a working copy first.
 * Two passes of moves, one from the front and one from the back, then reorder that copy to match
 * the target, and the shorter move list is kept. When the two sides share no item and hold at
 * least two items between them, one reset action replaces everything instead. Change describes
 * each edit and turns it into its action.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RaltaTix.Functional {
    public static class ChangeHelper {
        /// <summary>
        /// The returned actions must run in order on the same collection that was passed in, with
        /// no other changes in between, because the indices in later actions depend on the earlier
        /// ones.
        /// </summary>
        public static Lst<Action<FastObservableCollection<T>>> GetChangeActionsUpdated<T>(
            IReadOnlyCollection<T> observableCollection, Lst<T> expectedLst) {
            //cast to read-only collection so that the right count method and indexer are used.
            //Otherwise, observable collection is automatically resolved as an IList

            var initialLookup = observableCollection.ToLookup(i => i);
            var expectedLookup = expectedLst.ToLookup(i => i);

            //get the adds and removes
            var addsAndRemoves = initialLookup.Select(i => i.Key)
                                              .Concat(expectedLookup.Select(i => i.Key))
                                              .Distinct()
                                              .SelectMany(i => {
                                                  //get how many of the current T we expect
                                                  var countExpected = expectedLookup[i].Count();
                                                  //get how many of the current T we have
                                                  var countNow = initialLookup[i].Count();

                                                  // Only one of these two can be positive, so their
                                                  // maximum is the absolute difference; e.g. 3
                                                  // expected and 1 present gives 2 adds and -2
                                                  // removes, so two Add markers.
                                                  var numOfAdds = countExpected - countNow;
                                                  var numOfRemoves = countNow - countExpected;

                                                  var changeCount = Math.Max(numOfAdds, numOfRemoves);

                                                  if (changeCount == 0) {
                                                      return Lst<Change<T>>.Empty;
                                                  }

                                                  // A non-positive numOfAdds here means surplus
                                                  // copies, since the zero case has already returned.
                                                  var changeType = numOfAdds > 0 ? Change<T>.ChangeType.Add
                                                                                 : Change<T>.ChangeType.Remove;

                                                  // Add and Remove entries carry only the item, with
                                                  // -1 for both indices, because positions are found
                                                  // later against the working list.
                                                  return Enumerable.Range(0, changeCount)
                                                                   .Select(_ =>
                                                                               new Change<T>(changeType,
                                                                                             i,
                                                                                             -1,
                                                                                             -1));
                                              })
                                              .ToList();

            // The per-item differences sum to both counts together only when no item is in both
            // lists; e.g. [a, b] to [c] gives 2 removes and 1 add, so 3 = 2 + 1, and one reset is
            // issued. A single change, such as [] to [a], still takes the insert path.
            if (addsAndRemoves.Count == observableCollection.Count + expectedLst.Count && addsAndRemoves.Count > 1) {
                return Prelude.List(Change<T>.Reset(expectedLst)
                                             .ToAction());
            }

            //keep track of all changes we've made
            var allChanges = new List<Change<T>>();

            //store a copy of the destination list for modifying
            var workingList = observableCollection.ToList();

            //start by applying all the adds / removes
            foreach (var addOrRemove in addsAndRemoves) {
                //find the indices of the item in the T we expect and the current one
                var expectedIndices =
                    Enumerable.Range(0, expectedLst.Count)
                              .Where(i => Equals(expectedLst[i], addOrRemove.Item))
                              .ToList();

                // Both index lists are recomputed for each entry because earlier inserts and
                // removes shift positions in workingList.
                var currentIndices =
                    Enumerable.Range(0, workingList.Count)
                              .Where(i => Equals(workingList[i], addOrRemove.Item))
                              .ToList();

                switch (addOrRemove.Type) {
                    case Change<T>.ChangeType.Add:
                        // Inserts at the first target position of the item that it does not
                        // already hold in the working copy and that is not past the end, else
                        // appends. E.g. working [a], target [b, a, b]: the first b goes to 0,
                        // giving [b, a]; for the second b, index 0 is now held, so it goes to 2.
                        var ix = expectedIndices.Except(currentIndices)
                                                .Where(i => i <= workingList.Count)
                                                .TryFirst()
                                                .IfNone(workingList.Count);

                        workingList.Insert(ix, addOrRemove.Item);

                        allChanges.Add(Change<T>.Insert(addOrRemove.Item, ix));
                        break;
                    case Change<T>.ChangeType.Remove:
                        // With more copies present than wanted, at least one current index is
                        // missing from the target indices, so First finds one and the earliest
                        // such copy is removed.
                        var indexToRemove = currentIndices.Except(expectedIndices)
                                                          .First();
                        workingList.RemoveAt(indexToRemove);

                        allChanges.Add(Change<T>.RemoveAt(indexToRemove));
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            //get the updated indices
            var workingListForFront = workingList.ToList();

            //build moves, modifying the working list as we go
            var modifiedChangesForFront = new List<Change<T>>();
            // After the inserts and removes, the working copy holds the same items as the target
            // in some order, so the lengths match. Positions before index already match, so
            // IndexOf from index finds a later copy and every move here pulls an item toward the
            // front.
            for (var index = 0; index < expectedLst.Count; index++) {
                if (!Equals(expectedLst[index], workingListForFront[index])) {
                    // E.g. working [c, a, b], target [a, b, c]: index 0 gives Move(1, 0) and [a,
                    // c, b], then index 1 gives Move(2, 1) and [a, b, c].
                    var change = Change<T>.Move(workingListForFront.IndexOf(expectedLst[index], index), index);
                    Move(workingListForFront, change);
                    modifiedChangesForFront.Add(change);
                }
            }

            SimplifyChanges(modifiedChangesForFront, false);

            //now do the same modifications from back -> front
            var workingListForBack = workingList.ToList();

            //build moves, modifying the working list as we go
            var modifiedChangesForBack = new List<Change<T>>();
            // Mirror of the front pass: LastIndexOf, searching back from index, finds an earlier
            // copy, so each move pushes an item toward the end; for [c, a, b] this gives the
            // single move Move(0, 2).
            for (var index = expectedLst.Count - 1; index >= 0; index--) {
                if (!Equals(expectedLst[index], workingListForBack[index])) {
                    var change = Change<T>.Move(workingListForBack.LastIndexOf(expectedLst[index], index), index);
                    Move(workingListForBack, change);
                    modifiedChangesForBack.Add(change);
                }
            }

            // Both lists are simplified before their lengths are compared below, where a tie keeps
            // the front list; for [c, a, b] the back list wins, with one move against two.
            SimplifyChanges(modifiedChangesForBack, true);

            //using whichever one is shortest
            var finalChanges = modifiedChangesForFront.Count <= modifiedChangesForBack.Count ? modifiedChangesForFront
                                                                                             : modifiedChangesForBack;

            //return all the actions required
            return allChanges.Concat(finalChanges)
                             .Select(i => i.ToAction())
                             .Freeze();
        }

        /// <summary>
        /// Gives the same result as ObservableCollection.Move, with the item ending at newIndex.
        /// Moving forward inserts the copy one past newIndex so that removing the original lands it
        /// there, e.g. 0 -&gt; 2 on [a, b, c, d] gives [a, b, c, a, d] then [b, c, a, d]. Moving
        /// back inserts first, which shifts the original to oldIndex + 1.
        /// </summary>
        private static void Move<T>(List<T> list, Change<T> change) {
            var oldIndex = change.OldIndex;
            var newIndex = change.NewIndex;
            if (newIndex > oldIndex) {
                list.Insert(newIndex + 1, list[oldIndex]);
                list.RemoveAt(oldIndex);
            }
            else {
                list.Insert(newIndex, list[oldIndex]);
                list.RemoveAt(oldIndex + 1);
            }
        }

        /// <summary>
        /// Replaces, in place, runs of one-step moves that carry a single item along with one
        /// longer move. A pair qualifies when the next OldIndex is one further in the pass
        /// direction, the next NewIndex equals this OldIndex, and this move spans one slot.
        /// starting marks the first qualifying pair and a later one sets ending; FixIt merges a run
        /// only once ending is set.
        /// </summary>
        private static void SimplifyChanges<T>(List<Change<T>> list, bool backToFront) {
            var starting = -1;
            var ending = -1;

            void FixIt() {
                if (starting != -1 && ending != -1) {
                    // E.g. front moves 1 -> 0, 2 -> 1, 3 -> 2 turn [a, b, c, d] into [b, c, d, a].
                    // Here starting is 0 and ending is 2, and Move(0, 3), from the first NewIndex
                    // to the last OldIndex, gives the same list.
                    var st = list[starting];
                    var end = list[ending];

                    //instead of ... move a -> b, move b + 1 -> c, an initial example
                    //becomes move a -> c
                    var combinedMove = Change<T>.Move(st.NewIndex, end.OldIndex);

                    // Removing at starting again and again deletes the whole run, because each
                    // removal shifts the next entry into that slot.
                    for (var index = starting; index <= ending; index++) {
                        list.RemoveAt(starting);
                    }

                    list.Insert(starting, combinedMove);
                }

                // Cleared after each check, so a pair that fails ends the current run.
                starting = -1;
                ending = -1;
            }

            //depending on which direction we're going, the "OldIndex" of the following operation
            //should either be 1 greater or 1 less than the current "OldIndex"
            var offset = backToFront ? -1 : 1;
            for (var index = 0; index < list.Count - 1; index++) {
                if (list[index].OldIndex + offset == list[index + 1].OldIndex
                 && list[index].OldIndex == list[index + 1].NewIndex
                 && Math.Abs(list[index].OldIndex - list[index].NewIndex) == 1) {
                    if (starting == -1) {
                        starting = index;
                    }
                    else {
                        ending = index + 1;
                    }
                }
                else {
                    FixIt();
                }
            }

            // Closes a run that reaches the end of the list.
            FixIt();
        }

        /// <summary>
        /// One edit. Add and Remove only count copies of an item during diffing and have no action;
        /// Insert, RemoveAt, Move and Reset map to collection calls in ToAction.
        /// </summary>
        private class Change<T> {
            internal enum ChangeType {
                Add,
                Remove,
                Insert,
                RemoveAt,
                Move,
                Reset
            }

            /// <summary>
            /// Stores the index in both fields; ToAction reads NewIndex.
            /// </summary>
            public static Change<T> Insert(T item, int index) {
                return new Change<T>(ChangeType.Insert,
                                     item,
                                     index,
                                     index);
            }

            public static Change<T> RemoveAt(int index) {
                return new Change<T>(ChangeType.RemoveAt,
                                     default(T),
                                     index,
                                     index);
            }

            public static Change<T> Move(int oldIndex, int newIndex) {
                return new Change<T>(ChangeType.Move,
                                     default(T),
                                     oldIndex,
                                     newIndex);
            }

            public static Change<T> Reset(IEnumerable<T> resetItems) => new Change<T>(resetItems);

            public ChangeType Type { get; }
            public T Item { get; }

            public IEnumerable<T> ResetItems { get; }
            public int OldIndex { get; }
            public int NewIndex { get; }

            public Change(ChangeType type, T item, int oldIndex, int newIndex) {
                Type = type;
                Item = item;
                OldIndex = oldIndex;
                NewIndex = newIndex;
            }

            /// <summary>
            /// Item and both indices stay at their defaults for a reset.
            /// </summary>
            public Change(IEnumerable<T> resetItems) {
                Type = ChangeType.Reset;
                ResetItems = resetItems;
            }

            /// <summary>
            /// Each action captures this Change and reads its stored item and indices when it runs;
            /// Add, Remove and any other type throw here.
            /// </summary>
            public Action<FastObservableCollection<T>> ToAction() {
                switch (Type) {
                    case ChangeType.Insert: return collection => collection.Insert(NewIndex, Item);
                    case ChangeType.RemoveAt: return collection => collection.RemoveAt(OldIndex);
                    case ChangeType.Move: return collection => collection.Move(OldIndex, NewIndex);
                    case ChangeType.Reset: return collection => collection.SetTo(ResetItems);
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
