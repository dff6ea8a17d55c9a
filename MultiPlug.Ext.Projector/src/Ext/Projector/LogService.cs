/*
 * Keeps an in-memory trace log and exposes it as an exchange event. Each appended line is stamped
 * with the local time and, when Update has subscribers, published as a group holding one pair of
 * type log.
 */
using System;
using System.Text;
using MultiPlug.Base.Exchange;

namespace MultiPlug.Ext.Projector
{
        public class LogService : EventableBase
        {
                public override event EventHandler<Group> Update;

                public StringBuilder m_TraceLog = new StringBuilder();

                private readonly Event m_LogEvent;
                public Event Event
                {
                        get
                        {
                                return m_LogEvent;
                        }
                }

                public LogService()
                {
                        // The Guid is new for each instance while the Id stays fixed, so the Id is
                        // the stable way to identify this event.
                        m_LogEvent = new Event() { Description = "System Event: Trace Log (Line Added)", Guid = Guid.NewGuid().ToString(), Id = "Cast-TraceLog", Object = this };
                }

                public void AppendLine(string theLine)
                {
                        // The format gives hours, minutes, seconds and milliseconds, for example
                        // 14:05:09:042, then a space and the line.
                        m_TraceLog.Append(DateTime.Now.ToString("HH:mm:ss:fff"));
                        m_TraceLog.Append(" ");
                        m_TraceLog.AppendLine(theLine);

                        if (Update != null)
                        {
                                // The published group carries the event's Id and the raw line
                                // without its timestamp; the sender argument is null.
                                Update.Invoke(null, new Group { Id = Event.Id, Pairs = new[] { new MultiPlug.Base.Exchange.Pair { Type = "log", Value = theLine } } });
                        }
                }

                public string Log
                {
                        get
                        {
                                return m_TraceLog.ToString();
                        }
                }
        }
}
