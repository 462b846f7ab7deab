/*
 * A serializable record of a row click or double-click, addressed to a behaviour instance by id,
 * with a string payload and a tag.
 */
using System;

namespace HuntercoinME.Behaviour.SDK.Model
{
    [Serializable()]
    public class ExternalDataAction
    {
        public enum ExternalDataActionType { Unknown, RowClick, RowDblClick }

        public Guid BehaviourInstanceId { get; set; }
        public ExternalDataActionType Action { get; set; }
        public string Data { get; set; }
        public string Tag { get; set; }
    }
}
