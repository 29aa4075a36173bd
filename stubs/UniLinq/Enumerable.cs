// Stand-in for UniLinq (Unity's copy of LINQ to Objects): the query operators the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using Linq = System.Linq.Enumerable;

namespace UniLinq
{
	public interface IGrouping<TKey, TElement> : IEnumerable<TElement>
	{
		TKey Key { get; }
	}

	internal sealed class Grouping<TKey, TElement> : IGrouping<TKey, TElement>
	{
		readonly List<TElement> elements = new List<TElement>();

		public Grouping(TKey key) {
			Key = key;
		}

		public TKey Key { get; private set; }

		internal void Add(TElement element) {
			elements.Add(element);
		}

		public IEnumerator<TElement> GetEnumerator() {
			return elements.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}

	public static class Enumerable
	{
		public static IEnumerable<int> Range(int start, int count) {
			return Linq.Range(start, count);
		}

		public static IEnumerable<TResult> Select<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector) {
			return Linq.Select(source, selector);
		}

		public static IEnumerable<TResult> Select<T, TResult>(this IEnumerable<T> source, Func<T, int, TResult> selector) {
			return Linq.Select(source, selector);
		}

		public static IEnumerable<TResult> SelectMany<T, TResult>(this IEnumerable<T> source, Func<T, IEnumerable<TResult>> selector) {
			return Linq.SelectMany(source, selector);
		}

		public static IEnumerable<TResult> SelectMany<T, TCollection, TResult>(this IEnumerable<T> source, Func<T, IEnumerable<TCollection>> collectionSelector, Func<T, TCollection, TResult> resultSelector) {
			return Linq.SelectMany(source, collectionSelector, resultSelector);
		}

		public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
			return Linq.Where(source, predicate);
		}

		public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, int, bool> predicate) {
			return Linq.Where(source, predicate);
		}

		public static IEnumerable<TResult> Cast<TResult>(this IEnumerable source) {
			return Linq.Cast<TResult>(source);
		}

		public static IEnumerable<TResult> OfType<TResult>(this IEnumerable source) {
			return Linq.OfType<TResult>(source);
		}

		public static T First<T>(this IEnumerable<T> source) {
			return Linq.First(source);
		}

		public static T First<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
			return Linq.First(source, predicate);
		}

		public static T FirstOrDefault<T>(this IEnumerable<T> source) {
			return Linq.FirstOrDefault(source);
		}

		public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
			return Linq.FirstOrDefault(source, predicate);
		}

		public static T Last<T>(this IEnumerable<T> source) {
			return Linq.Last(source);
		}

		public static T Last<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
			return Linq.Last(source, predicate);
		}

		public static T LastOrDefault<T>(this IEnumerable<T> source) {
			return Linq.LastOrDefault(source);
		}

		public static T LastOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
			return Linq.LastOrDefault(source, predicate);
		}

		public static T ElementAt<T>(this IEnumerable<T> source, int index) {
			return Linq.ElementAt(source, index);
		}

		public static T ElementAtOrDefault<T>(this IEnumerable<T> source, int index) {
			return Linq.ElementAtOrDefault(source, index);
		}

		public static bool Any<T>(this IEnumerable<T> source) {
			return Linq.Any(source);
		}

		public static bool Any<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
			return Linq.Any(source, predicate);
		}

		public static bool All<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
			return Linq.All(source, predicate);
		}

		public static bool Contains<T>(this IEnumerable<T> source, T value) {
			return Linq.Contains(source, value);
		}

		public static int Count<T>(this IEnumerable<T> source) {
			return Linq.Count(source);
		}

		public static int Count<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
			return Linq.Count(source, predicate);
		}

		public static int Sum(this IEnumerable<int> source) {
			return Linq.Sum(source);
		}

		public static int Sum<T>(this IEnumerable<T> source, Func<T, int> selector) {
			return Linq.Sum(source, selector);
		}

		public static long Sum<T>(this IEnumerable<T> source, Func<T, long> selector) {
			return Linq.Sum(source, selector);
		}

		public static float Sum<T>(this IEnumerable<T> source, Func<T, float> selector) {
			return Linq.Sum(source, selector);
		}

		public static double Sum<T>(this IEnumerable<T> source, Func<T, double> selector) {
			return Linq.Sum(source, selector);
		}

		public static T Min<T>(this IEnumerable<T> source) {
			return Linq.Min(source);
		}

		public static TResult Min<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector) {
			return Linq.Min(source, selector);
		}

		public static T Max<T>(this IEnumerable<T> source) {
			return Linq.Max(source);
		}

		public static TResult Max<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector) {
			return Linq.Max(source, selector);
		}

		public static System.Linq.IOrderedEnumerable<T> OrderBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector) {
			return Linq.OrderBy(source, keySelector);
		}

		public static System.Linq.IOrderedEnumerable<T> OrderByDescending<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector) {
			return Linq.OrderByDescending(source, keySelector);
		}

		public static IEnumerable<T> Reverse<T>(this IEnumerable<T> source) {
			return Linq.Reverse(source);
		}

		public static IEnumerable<T> Distinct<T>(this IEnumerable<T> source) {
			return Linq.Distinct(source);
		}

		public static IEnumerable<T> Concat<T>(this IEnumerable<T> first, IEnumerable<T> second) {
			return Linq.Concat(first, second);
		}

		public static IEnumerable<T> Skip<T>(this IEnumerable<T> source, int count) {
			return Linq.Skip(source, count);
		}

		public static IEnumerable<T> Take<T>(this IEnumerable<T> source, int count) {
			return Linq.Take(source, count);
		}

		public static IEnumerable<TResult> Zip<TFirst, TSecond, TResult>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second, Func<TFirst, TSecond, TResult> resultSelector) {
			return Linq.Zip(first, second, resultSelector);
		}

		public static List<T> ToList<T>(this IEnumerable<T> source) {
			return Linq.ToList(source);
		}

		public static T[] ToArray<T>(this IEnumerable<T> source) {
			return Linq.ToArray(source);
		}

		public static Dictionary<TKey, T> ToDictionary<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector) {
			return Linq.ToDictionary(source, keySelector);
		}

		public static Dictionary<TKey, TElement> ToDictionary<T, TKey, TElement>(this IEnumerable<T> source, Func<T, TKey> keySelector, Func<T, TElement> elementSelector) {
			return Linq.ToDictionary(source, keySelector, elementSelector);
		}

		public static IEnumerable<IGrouping<TKey, T>> GroupBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector) {
			return source.GroupBy(keySelector, x => x);
		}

		// Groups in the order their keys first appear.
		public static IEnumerable<IGrouping<TKey, TElement>> GroupBy<T, TKey, TElement>(this IEnumerable<T> source, Func<T, TKey> keySelector, Func<T, TElement> elementSelector) {
			var groups = new List<Grouping<TKey, TElement>>();
			var byKey = new Dictionary<TKey, Grouping<TKey, TElement>>();
			Grouping<TKey, TElement> nullGroup = null;
			foreach (var item in source) {
				var key = keySelector(item);
				Grouping<TKey, TElement> group;
				if (key == null) {
					if (nullGroup == null) {
						nullGroup = new Grouping<TKey, TElement>(key);
						groups.Add(nullGroup);
					}
					group = nullGroup;
				} else if (!byKey.TryGetValue(key, out group)) {
					group = new Grouping<TKey, TElement>(key);
					byKey.Add(key, group);
					groups.Add(group);
				}
				group.Add(elementSelector(item));
			}
			foreach (var group in groups) {
				yield return group;
			}
		}
	}
}
