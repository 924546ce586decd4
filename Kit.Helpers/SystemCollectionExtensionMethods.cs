/*
 * Extension methods for lists, sequences, dictionaries and NameValueCollection: null-tolerant
 * wrappers, add and insert calls that return the list for chaining, key lookups with defaults,
 * query-string style conversions, in-place iteration, random ordering, paging and a forward
 * byte-pattern scan. Most mutators change the passed list and return that same instance.
 * InsertFirstToNewList and both AddToNewList overloads copy first. Dictionary writes go
 * through SetByKey, which AddRange relies on to overwrite keys that already exist. The sequence
 * Join overloads all end in string.Join on a string array.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Kit.Helpers;

public static class SystemCollectionExtensionMethods {

    /// <summary>
    /// Returns a new empty List for null and the same instance otherwise, so callers can iterate
    /// without a null check.
    /// </summary>
    public static IList<TItem> NullToEmpty<TItem>(this IList<TItem> list)
        => list == null ? new List<TItem>() : list;

    public static IEnumerable<TItem> NullToEmpty<TItem>(this IEnumerable<TItem> list)
        => list == null ? new List<TItem>() : list;

    /// <summary>
    /// Метод расширения, аналогичный существующему List.AddRange(). Добавляет в список все элементы из указанного списка.
    /// </summary>
    /// <typeparam name="TItem"></typeparam>
    /// <param name="list"></param>
    /// <param name="items"></param>
    /// <returns></returns>
    public static IList<TItem> AddRange<TItem>(
        this IList<TItem> list,
        IEnumerable<TItem> items
        ) {
        // A null items sequence is a no-op, and the target list is still returned for chaining.
        if (items == null) return list;
        foreach (TItem item in items)
            list.Add(item);

        return list;
    }

    /// <summary>
    /// Behaves the same as AddRange above: items are appended in source order and the original list
    /// instance comes back.
    /// </summary>
    public static IList<TItem> AddRangeEx<TItem>(this IList<TItem> list, IEnumerable<TItem> items) {
        if (items == null) return list;
        foreach (TItem item in items)
            list.Add(item);

        return list;
    }

    /// <summary>
    /// Adds to the given list and returns it, so both AddToNewList overloads can return
    /// its fresh copy in one expression.
    /// </summary>
    public static IList<TItem> AddEx<TItem>(this IList<TItem> list, TItem item) {
        list.Add(item);
        return list;
    }

    public static IEnumerable<TItem> AddToNewList<TItem>(this IEnumerable<TItem> list, TItem item)
        => list.ToList().AddEx(item); // Not AsEnumerable(), because should return copy.
    public static IList<TItem> AddToNewList<TItem>(this IList<TItem> list, TItem item)
        => list.ToList().AddEx(item);

    /// <summary>
    /// Добавляет или изменяет значения в словаре.
    /// </summary>
    public static IDictionary<TKey, TValue> AddRange<TKey, TValue>(
        this IDictionary<TKey, TValue> target,
        IDictionary<TKey, TValue> source
        ) {
        // Each pair goes through SetByKey, so keys already in target take the source value: target
        // {a:1, b:2} and source {b:5, c:3} give {a:1, b:5, c:3}.
        foreach (var n in source)
            target.SetByKey(n.Key, n.Value);
        return target;
    }



    /// <summary>
    /// NotNullWhen(false) tells the compiler the argument is non-null after a false result. Any()
    /// pulls at most one element, so a lazy source is started but not drained.
    /// </summary>
    public static bool IsNullOrEmpty<TItem>([NotNullWhen(returnValue: false)] this IEnumerable<TItem> collection)
        => collection == null || !collection.Any();



    /// <summary>
    /// Метод расширения для словарей. Возвращает значение определенному ключу. Если ключ отсутствует в словаре, возвращает заранее определенное значение.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="dictionary"></param>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    public static TValue GetByKey<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        => dictionary != null && dictionary.ContainsKey(key)
            ? dictionary[key]
            : defaultValue;

    /// <summary>
    /// Falls back to default(TValue), for example null for reference types and 0 for int. This also
    /// happens when the dictionary itself is null.
    /// </summary>
    public static TValue GetByKey<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        => dictionary.GetByKey(key, default);

    /// <summary>
    /// Метод расширения для словарей. Добавляет значение в словарь, если ключа не существовало ранее. Если ключ был, заменяет значение.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="dictionary"></param>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public static TValue SetByKey<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value) {
        if (dictionary == null)
            throw new ArgumentNullException("dictionary");
        // Locks on the dictionary instance, so the check-then-write pair is atomic only against
        // other code that locks the same object.
        lock (dictionary) {
            if (!dictionary.ContainsKey(key))
                dictionary.Add(key, value);
            else
                dictionary[key] = value;
        }
        return value;
    }


    /// <summary>
    /// Используется для преобразования примитивного массива List[object] в массив List[Type].
    /// Аналог метода Cast<TInType>(). вот только Cast<Type>() в async не работает.
    /// </summary>
    /// <param name="collection"></param>
    /// <param name="targetType"></param>
    /// <returns></returns>
    public static object CastToTypedEnumerable(this IEnumerable<object> collection, Type targetType) {
        // Builds List<targetType> at runtime; targetType int gives a List<int>. The non-generic
        // IList.Add then throws if an element does not fit that type.
        Type typeList = typeof(List<>).MakeGenericType(targetType);
        IList typedCollection = (IList)Activator.CreateInstance(typeList);
        foreach (var o in collection)
            typedCollection.Add(o);

        return typedCollection;
    }


    /// <summary>
    /// Добавляет параметры в словарь, также строку параметров
    /// </summary>
    /// <param name="collection"></param>
    /// <returns></returns>
    public static Dictionary<string, string> ParseToDictionaryString(this NameValueCollection collection) {
        Dictionary<string, string> list = new Dictionary<string, string>();
        // The NameValueCollection indexer joins several values under one key with commas, so a key
        // added twice with 1 and 2 yields the string "1,2".
        foreach (string key in collection.Keys) {
            list.Add(key, collection[key]);
        }
        return list;
    }

    public static string ParseToString(this NameValueCollection collection, char parameterSeparator, char nameValueSeparator) {
        var stringBuilder = new StringBuilder();

        // Every pair is followed by parameterSeparator, so the output ends with it: keys a=1 and
        // b=2 with '&' and '=' give "a=1&b=2&".
        foreach (string key in collection.Keys) {
            stringBuilder.AppendFormat("{0}{1}{2}{3}", key, nameValueSeparator, collection[key], parameterSeparator);
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Добавляет коллекцию значений в <see cref="NameValueCollection"></see>.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="collection"></param>
    /// <param name="items"></param>
    public static void Add<TKey, TValue>(this NameValueCollection collection, IEnumerable<KeyValuePair<TKey, TValue>> items) {
        foreach (var item in items) {
            // Pairs whose key equals default(TKey) are skipped. For string keys that means null;
            // for int keys it drops key 0 as well.
            if (Equals(item.Key, default(TKey))) continue;
            // A default value is written as an empty string, so with int types the pair (3, 0) is
            // stored as "3" with value "". Other values use their ToString().
            var value = Equals(item.Value, default(TValue)) ? string.Empty : item.Value.ToString();
            collection.Add(item.Key.ToString(), value);
        }
    }

    /// <summary>
    /// Создает <see cref="NameValueCollection"> из коллекции типа <see cref="KeyValuePair">.
    /// </summary>
    /// <param name="kvpCollection"></param>
    /// <returns></returns>
    public static NameValueCollection ToNameValueCollection(this IEnumerable<KeyValuePair<string, string>> kvpCollection) {
        var nvc = new NameValueCollection();
        // Reuses the generic Add above, so null keys are dropped and null values become empty
        // strings.
        nvc.Add(kvpCollection);
        return nvc;
    }


    /// <summary>
    /// Объединяет строки.
    /// </summary>
    /// <param name="array">Массив строк.</param>
    /// <param name="separator">Разделитель.</param>
    /// <returns>Результат объединения.</returns>
    public static string Join(this string[] array, string separator)
        => string.Join(separator, array);

    /// <summary>
    /// Объединяет строки.
    /// </summary>
    /// <param name="array">Массив строк.</param>
    /// <returns>Результат объединения.</returns>
    public static string Join(this string[] array)
        => array.Join(",");

    /// <summary>
    /// Объединяет строки вида <see cref="string.ToString"> объектов.
    /// </summary>
    /// <param name="array">Массив строк.</param>
    /// <param name="separator">Разделитель.</param>
    /// <returns>Результат объединения.</returns>
    public static string Join<TObject>(this IEnumerable<TObject> collection, string separator) {
        // A null sequence gives null, not an empty string.
        if (collection == null) return null;
        var array = collection.Select(x => x.ToString()).ToArray();
        return array.Join(separator);
    }

    /// <summary>
    /// Объединяет строки вида <see cref="string.ToString"> объектов.
    /// </summary>
    /// <param name="array">Массив строк.</param>
    /// <returns>Результат объединения.</returns>
    public static string Join<TObject>(this IEnumerable<TObject> collection)
        => collection.Join(",");


    /// <summary>
    /// Создает коллекцию объектов типа <see cref="KeyValuePair"/> из <see cref="NameValueCollection"/>.
    /// </summary>
    /// <param name="nvc"></param>
    /// <returns></returns>
    public static IEnumerable<KeyValuePair<string, string>> ToKeyValuePairs(this NameValueCollection nvc) {
        var list = new List<KeyValuePair<string, string>>();
        // A null collection yields an empty list instead of null.
        if (nvc == null) return list;
        foreach (string key in nvc.Keys)
            list.Add(new KeyValuePair<string, string>(key, nvc[key]));
        return list;
    }


    /// <summary>
    /// Возвращает произвольную выборку из последовательности.
    /// для создания рандомных объектов Random рекомендуется использовать один объект в методе или классе, так как 
    /// запуск его несколько раз в пространстве нано-времени возвращает одно и то же значение (как минимум на операц. системе Win 7)
    /// </summary>
    /// <typeparam name="TObject"></typeparam>
    /// <param name="collection"></param>
    /// <param name="limit"></param>
    /// <returns></returns>
    public static IEnumerable<TObject> Random<TObject>(this IEnumerable<TObject> collection, int limit = -1) {
        if (collection == null) return null;

        var random = new Random();
        // OrderBy is lazy: random keys are drawn each time the result is enumerated, so two passes
        // over it can give different orders.
        collection = collection.OrderBy(o => random.Next());
        // Any negative limit keeps all items. A limit of 0 gives an empty sequence, and a limit
        // above the count returns everything.
        if (limit > -1) collection = collection.Take(limit);

        return collection;
    }


    /// <summary>
    /// Обертка вокруг <see cref="ForEach&lt;T&gt;(IEnumerable&lt;T&gt;, Action&lt;T&gt;)"/>.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="collection"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IList<T> ForEach<T>(this IList<T> collection, Action<T> action) {
        // A null collection returns null and a null action returns the collection untouched;
        // neither case throws.
        if (collection == null) return null;
        if (action == null) return collection;

        foreach (var o in collection) action(o);
        return collection;
    }

    /// <summary>
    /// Выполняет указанную операцию с каждым элементом последовательности.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="collection"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerable<T> ForEach<T>(this IEnumerable<T> collection, Action<T> action)
    {
        if (collection == null) return null;
        if (action == null) return collection;

        // An IList source is iterated and returned as is. Any other sequence is materialized once,
        // so the action runs once per item and the returned list does not rerun the source query.
        var list = collection as IList<T> ?? collection.ToList();
        foreach (var o in list) action(o);

        return list;
    }

    /// <summary>
    /// Goes through the sequence overload and then copies with ToArray, so the caller gets a new
    /// array holding the same elements.
    /// </summary>
    public static T[] ForEach<T>(this T[] collection, Action<T> action) 
        => ((IEnumerable<T>)collection).ForEach(action).ToArray();

    /// <summary>
    /// Выполняет указанную операцию с каждым элементом последовательности. Делегат на выполнение принимает индекс элемента в данной последовательности в качестве второго параметра.
    /// </summary>
    /// <typeparam name="T">Тип, которым должны поддерживаться делегат.</typeparam>
    /// <param name="collection">Исходнаяколлекция</param>
    /// <param name="action">Делегат на выполнение, принимает index элемента в данной последовательности в качестве второго параметра.</param>
    /// <returns></returns>
    public static IEnumerable<T> ForEach<T>(this IEnumerable<T> collection, Action<T, int> action)
    {
        if (collection == null) return null;
        if (action == null) return collection;

        // Materializes the same way as the overload above. The index is the zero-based position,
        // so items a and b give calls (a, 0) and (b, 1).
        var list = collection as IList<T> ?? collection.ToList();
        var count = list.Count();
        for (int i = 0; i < count; i ++) {
            var o = list.ElementAt(i);
            action(o, i);
        }

        return list;
    }


    /// <summary>
    /// Вставляет элемент в новый список в первый индекс.
    /// </summary>
    /// <typeparam name="TItem"></typeparam>
    /// <param name="list"></param>
    /// <param name="item"></param>
    public static IEnumerable<TItem> InsertFirstToNewList<TItem>(this IEnumerable<TItem> list, TItem item) {
        // ToList copies first, so the source stays unchanged: [2, 3] with item 1 returns a new [1,
        // 2, 3].
        var newList = list.ToList();
        newList.Insert(0, item);
        return newList;
    }

    public static IEnumerable<TItem> InsertEx<TItem>(this IList<TItem> list, int index, TItem item) {
        list.Insert(index, item);
        return list;
    }



    /// <summary>
    /// Поиск по кусу байтов
    /// </summary>
    /// <param name="Source"></param>
    /// <param name="Pattern"></param>
    /// <param name="Start"></param>
    /// <returns></returns>
    public static List<int> SearchBytePattern(this byte[] Source, byte[] Pattern, int Start) {
        // With a 5-byte source and a 3-byte pattern this is 3, so only starts 0 to 2 are tested.
        var maxlength = Source.Length - Pattern.Length + 1; // Максимальная длинная без выхода за границу массива
        var length = 0;
        var result = new List<int>();

        for (var i = Start; i < maxlength; i++) {
            if (Source[i] != Pattern[0]) // Эвристика! Первого элемента нет, то и дальше будет ошибка
                continue;

            // Далее полный перебор возможных значений
            for (length = Pattern.Length - 1; length >= 1; length--) {
                // Compares from the pattern's last byte down to index 1, because index 0 was
                // already matched. length ends at 0 only when every byte agrees; with a one-byte
                // pattern the loop never runs, so any first-byte hit counts.
                if (Source[i + length] != Pattern[length])
                    break;
            }
            if (length == 0) // Совпадение найдено
            {
                result.Add(i);
                // Jumps past the match so results never overlap: source 1,2,1,2,1 with pattern
                // 1,2,1 reports only 0, not 2.
                i += Pattern.Length - 1;
            }
        }

        return result;
    }


    /// <summary>
    /// Возвращает колекцию страниц в текущей коллекции
    /// </summary>
    /// <typeparam name="TItem"></typeparam>
    /// <param name="list"></param>
    /// <param name="pageSize"></param>
    /// <returns></returns>
    public static IEnumerable<IEnumerable<TItem>> GetPages<TItem>(this IEnumerable<TItem> list, int pageSize) {
        // The page count rounds up: 10 items with pageSize 3 give ceil(3.33) = 4 pages holding 3,
        // 3, 3 and 1 items.
        var countOfPages = (int)Math.Ceiling(list.Count() * 1.0 / (pageSize * 1.0));
        var result = new List<List<TItem>>();
        for (var i = 0; i < countOfPages; i++) {
            // Each page is copied with ToList, but Skip starts from the beginning every time. A
            // lazy source is therefore enumerated once per page plus once for Count.
            result.Add(list.Skip(i * pageSize).Take(pageSize).ToList());
        }

        return result;
    }

    /// <summary>
    /// Возвращает страницу данных
    /// </summary>
    public static IEnumerable<TItem> GetPage<TItem>(this IEnumerable<TItem> list, int page, int pageSize) => list.Skip(page * pageSize).Take(pageSize);

    /// <summary>
    /// Добавляет уникальные значения в словарь, ключ которого содержит массив.
    /// </summary>
    public static void AddDistinctValue<K, TValue>(this IDictionary<K, IEnumerable<TValue>> dictionary, K key, params TValue[] newValue)
        => dictionary.AddDistinctValue(key, null, newValue);

    /// <summary>
    /// Stored and new values are merged with Union, which also drops duplicates already stored: [1,
    /// 2, 2] plus 2, 3 gives [1, 2, 3]. A missing key stores newValue as given, duplicates
    /// included. A null comparer means default equality.
    /// </summary>
    public static void AddDistinctValue<K, TValue>(this IDictionary<K, IEnumerable<TValue>> dictionary, K key, IEqualityComparer<TValue> comparer, params TValue[] newValue) { 
        if (dictionary.ContainsKey(key)) {
            var value = dictionary[key].ToList();
            if (!value.Any(x => x.Equals(newValue))) {

                var resultValue = comparer == null
                    ? value.Union(newValue).ToList()
                    : value.Union(newValue, comparer).ToList();

                dictionary[key] = resultValue;
            }
        } else {
            dictionary.Add(key, newValue.ToList());
        }
    }

    /// <summary>
    /// Добавляет значения в словарь списка, ключ которого содержит массив.
    /// </summary>
    public static void AddListValue<K, TValue>(this IDictionary<K, IEnumerable<TValue>> dictionary, K key, params TValue[] newValue)
    {
        // Every new value is appended and duplicates are kept: [1, 2] plus 2, 3 gives [1, 2, 2,
        // 3]. The stored sequence is replaced by a fresh List.
        if (dictionary.ContainsKey(key))
        {
            var value = dictionary[key].ToList();
            value.AddRange(newValue);
            dictionary[key] = value;
        }
        else
        {
            dictionary.Add(key, newValue.ToList());
        }
    }


    /// <summary>
    /// Определяет, равны ли коллекции.
    /// </summary>
    public static bool SetEquals<TItem>(
        this IEnumerable<TItem> firstCollection,
        IEnumerable<TItem> secondCollection
        ) {

        // Two nulls count as equal, one null as unequal.
        if (firstCollection == null && secondCollection == null) return true;
        if (firstCollection == null || secondCollection == null) return false;

        // Hash sets ignore order and repeats, so {1, 1, 2} and {2, 1} are equal. Elements are
        // matched with the default equality comparer.
        var firstSet = new HashSet<TItem>(firstCollection);
        var secondSet = new HashSet<TItem>(secondCollection);
        return firstSet.SetEquals(secondSet);
    }



}
