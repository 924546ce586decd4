/*
 * Base for content stores of a single kind: the subclass names its ContentTypes, and
 * CheckFileContent hands Check.IsTrue the result of comparing an incoming content's Type with it.
 */
namespace Kit.Helpers.Repository
{
    public abstract class ContentBase<TContentKey>
    {
        #region Data
        public abstract ContentTypes Type { get; }
        #endregion

        #region Methods
        public void CheckFileContent(IFileContent content)
        {
            bool completed = content.Type.Equals(Type);
            Check.IsTrue(completed, $"value ({nameof(content)}.{nameof(content.Type)} = {content.Type.ToString()}) is invalid - {Type.ToString()} was expected");
        }
        #endregion
    }
}
