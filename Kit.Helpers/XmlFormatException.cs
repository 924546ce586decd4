/*
 * Types for reporting XML validation problems. XmlFormatException carries positioned errors, and
 * XmlValidateMessage pairs a message with its severity, validator name and parameters.
 */
using System;
using System.Collections.Generic;

namespace Kit.Helpers
{
    public class XmlFormatExceptionItem
    {
        public string Type { get; set; }
        public int Line { get; set; }
        public int Position { get; set; }
        public string Message { get; set; }
    }

    public class XmlFormatException : Exception

    {
        public IEnumerable<XmlFormatExceptionItem> Errors { get; set; }

        /// <summary>
        /// Leaves Errors null, so code that reads Errors must allow for that.
        /// </summary>
        public XmlFormatException()
        {

        }

        public XmlFormatException(IEnumerable<XmlFormatExceptionItem> errors)
        {
            Errors = errors;
        }
    }


    public class XmlValidateMessage
    {
        /// <summary>
        /// Keyed by the boxed enum value. Lookups work because boxed enums compare equal by type
        /// and number.
        /// </summary>
        private static IDictionary<Enum, string> MessageTypeDecoding = new Dictionary<Enum, string>
        {
            {ValidateMessageType.Info, "Информация"},
            {ValidateMessageType.Warning, "Предупреждение"},
            {ValidateMessageType.Error, "Ошибка"}
        };


        public string DecodedMessageType
        {
            get
            {
                string result;
                // Any MessageType not in the map, such as a number cast to the enum, throws
                // ArgumentOutOfRangeException instead of returning a label.
                if (!MessageTypeDecoding.TryGetValue(MessageType, out result))
                    throw new ArgumentOutOfRangeException("MessageType");

                return result;
            }
        }
        public ValidateMessageType MessageType { get; set; }

        public string ValidatorName { get; set; }

        public string Message { get; set; }

        public IEnumerable<ParameterValue> Parameters { get; set; }
    }

    public class ParameterValue
    {
        public string Title { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
