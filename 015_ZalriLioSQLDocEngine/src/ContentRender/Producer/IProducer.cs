/*
 * Defines an output producer with steps that take Content before and after production and a
 * per-node ProduceNode, plus the path of the entry file.
 */
using ZalriLio.SQLDoc.Engine.ContentRender.Model;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer
{
    internal interface IProducer
    {
        void PreTask(Content content);
        void ProduceNode(Content unExpandedContent);
        void PostTask(Content content);
        string EntryFilePath();
    }
}
