/*
 * Data attached to ClassifierJSONModel nodes: a key, a code, a title, a sort value held as text
 * and a numeric section, plus three flags that separately forbid adding child nodes, editing or
 * dragging, and deleting a node.
 */
namespace Kit.Helpers
{
    public class DataClassifier
    {
        public string key { get; set; }

        public string code { get; set; }

        public string title { get; set; }

        public string sort { get; set; }

        public int section { get; set; }

        /// <summary>
        /// Запретить добавление подузлов узла
        /// </summary>
        public bool noContextAdd { get; set; }

        /// <summary>
        /// Запретить редактирование узла и перетаскивание. Данный параметр не запрещает добавление подузлов в узел, для этого надо использовать noContextAdd
        /// </summary>
        public bool noContextEdit { get; set; }

        /// <summary>
        /// Запретить удаление узла. Данный параметр не запрещает удаление всех подузлов в узле, для этого надо использовать noContextEdit
        /// </summary>
        public bool noContextDelete { get; set; }
    }
}
