using Cinchoo.Core.Xml.Serialization;

namespace ChoBulkFileProcessor
{
    /// <summary>
    /// The script templates of one plug-in group, one per script type.
    /// </summary>
    public interface IChoDefaultScriptSettings
    {
        ChoCDATA CSharpScript { get; }
        ChoCDATA VBNetScript { get; }
        ChoCDATA DOSScript { get; }
        ChoCDATA JavaScript { get; }
        ChoCDATA VBScript { get; }
    }
}
