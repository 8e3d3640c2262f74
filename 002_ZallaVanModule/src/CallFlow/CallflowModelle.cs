using System.Collections.Generic;

namespace ZallaVan.Module.CallFlow
{
    public enum CallflowNodeType
    {
        PhoneExtension,
        Group,
        Queue,
        TimeControl,
        Ivr,
        Voicemail,
        InboundNumber,
        Unknown
    }

    public class CallflowProgressInfo
    {
        public int Percent { get; }
        public string Message { get; }

        public CallflowProgressInfo(int percent, string message)
        {
            Percent = percent;
            Message = message;
        }
    }

    public class CallflowNode
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public CallflowNodeType Type { get; set; }
    }

    public class CallflowEdge
    {
        public string FromId { get; set; }
        public string ToId { get; set; }
        public string Label { get; set; }
    }

    public class CallflowResult
    {
        public List<CallflowNode> Nodes { get; } = new List<CallflowNode>();
        public List<CallflowEdge> Edges { get; } = new List<CallflowEdge>();
        public List<string> Warnings { get; } = new List<string>();
    }
}
