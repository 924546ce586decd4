/*
 * Holds the Russian error texts that users see: fixed constants for invalid input, missing XML
 * documents, missing worker-context values and server failures, plus two builders that compose
 * texts at run time. Element404CheckupItem and Element404AttachmentFile are static fields, not
 * constants, because their values come from calling Element404 when the class is first
 * initialized. Callers pass these strings as exception messages, so editing one text changes every
 * place that reports it.
 */
namespace Kit.Helpers
{
    public static class ExceptionMessages
    {
        public const string InvalidContext = "Контекст работника не установлен";

        /// <summary>
        /// InvalidModelQuery, InvalidModelForm and InvalidModelBody reuse this text and add a short
        /// suffix in parentheses, so editing it changes all four.
        /// </summary>
        public const string InvalidModel = "Передана некорректная модель";
        public const string InvalidModelQuery = InvalidModel + " (строка)";
        public const string InvalidModelForm = InvalidModel + " (форма)";
        public const string InvalidModelBody = InvalidModel + " (тело)";

        public const string InvalidTitle = "Указано некорректное наименование";

        public const string InvalidUserId = "Указан некорректный id пользователя";

        public const string InvalidProjectId = "Указан некорректный id проекта";
        public const string InvalidVersionId = "Указан некорректный id версии";
        public const string InvalidWorkerGuid = "Указан некорректный id работника";

        public const string InvalidElementId = "Указан некорректный id элемента";
        public const string InvalidSecObjPermissions = "Указаны некорректные идентификаторы защищаемых объектов и/или функций";
        public const string InvalidRoles = "Указаны некорректные идентификаторы ролей";

        public const string InvalidWorkers = "Указаны некорректные данные работников";
        public const string InvalidWorkerIds = "Указаны некорректные идентификаторы работников";

        public const string InvalidUserToken = "Указан некорректный токен пользователя";
        public const string InvalidLogin = "Указан некорректный логин";
        public const string InvalidPassword = "Указан некорректный пароль";
        public const string InvalidLoginOrPassword = "Указан некорректный логин или пароль";
        public const string InvalidTempToken = "Указан некорректный временный токен";

        /// <summary>
        /// Joins a fixed prefix, one space and elementName by plain concatenation. The name must
        /// already be in a grammatical form that fits after the prefix. A null name leaves just the
        /// prefix and the trailing space.
        /// </summary>
        public static string InvalidId(string elementName)
        {
            return "Указан некорректный id " + elementName;
        }

        /// <summary>
        /// Picks the participle ending that matches the grammatical gender of elementName, then
        /// returns elementName, a negation word and that participle, each separated by a space. Any
        /// WordGender value outside the three cases leaves the participle empty, so the text ends
        /// right after the negation word and its space.
        /// </summary>
        public static string Element404(string elementName, WordGender wordGender)
        {
            string participle = string.Empty;
            switch (wordGender)
            {
                case WordGender.Masculine: participle = "найден"; break;
                case WordGender.Feminine: participle = "найдена"; break;
                case WordGender.Neuter: participle = "найдено"; break;
            }
            return elementName + " не " + participle;
        }

        public const string XmlDoc404Workers = "Документ со списком работников не найден";
        public const string XmlDoc404Checklist = "Документ со структурой проверочного листа не найден";
        public const string XmlDoc404Classifiers = "Документ со структурой классификаторов не найден";
        public const string XmlDoc404CheckupItem = "Документ со структурой проверки не найден";
        public const string XmlDoc404CheckupType = "Документ со списком типов проверок не найден";
        public const string XmlDoc404CheckupCategory = "Документ со списком категорий проверок не найден";
        public const string XmlDoc404CheckupQualityMatrix = "Документ с матрицей оценки проверок не найден";

        public const string InvalidCheckupItemId = "Указан некорректный id экземпляра проверки";
        public const string InvalidCheckupItemObjectLink = "Указана некорректная ссылка на объект";
        /// <summary>
        /// This is a static field rather than a const because its value comes from a method call.
        /// It is computed once, when ExceptionMessages is first used.
        /// </summary>
        public static string Element404CheckupItem = Element404("Экземпляр проверки", WordGender.Masculine);

        public const string InvalidAttachmentId = "Указан некорректный id приложения";
        public const string InvalidGenerciRefGroupId = "Указан некорректный id динамического классификатора";
        public const string InvalidGenerciRefGroupKey = "Указан некорректный ключ динамического классификатора";
        public const string InvalidGenerciRefId = "Указан некорректный id элемента динамического классификатора";
        public const string InvalidAttachmentFile = "Отсутствует прикреплённый файл";
        public const string InvalidAttachmentFiles = "Отсутствуют прикреплённые файлы";
        public static string Element404AttachmentFile = Element404("Файл приложения", WordGender.Masculine);

        public const string InvalidChecklistIdList = "Отсутствуют элементы в списке id проверочных листов";

        /// <summary>
        /// These texts cover a worker context that is set but lacks a required value or grants no
        /// access. InvalidContext covers a context that is not set at all.
        /// </summary>
        public const string Context404ProjectId = "В контексте работника не указан id проекта";
        public const string Context404VersionId = "В контексте работника не указан id версии";
        public const string Context404WorkerGuid = "В контексте работника не указан id работника";
        public const string Context403Version = "Работник не имеет доступа к версии проекта";
        public const string Context403Profiles = "Пользователю не доступен ни один вариант входа";

        public const string User404ByToken = "Пользователь по токену не найден";
        public const string User404ById = "Пользователь по id не найден";
        public const string User404ProfileById = "Профиль пользователя по id не найден";

        /// <summary>
        /// Generic fallback text for unexpected server errors.
        /// </summary>
        public const string Code500 = "На сервере произошла немзвестная ошибка";
    }
}
