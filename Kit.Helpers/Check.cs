/*
 * Guard methods that throw when an argument or a piece of state breaks a rule, so a caller can
 * state each precondition in one line. Argument checks throw ArgumentNullException,
 * ArgumentException or ArgumentOutOfRangeException carrying the parameter name. State checks throw
 * InvalidOperationException carrying the caller's message. Every method is marked
 * DebuggerStepThrough, so the debugger steps over it. The AllowNull and NotNull pairs let callers
 * pass null, yet tell nullable analysis that the value is non-null once the call returns.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Kit.Helpers
{
    public static class Check
    {
        /// <summary>
        /// Throws ArgumentNullException with only the parameter name. The overload below takes a
        /// message and throws the more general ArgumentException instead, so a handler catching
        /// only ArgumentNullException sees failures from this one alone.
        /// </summary>
        [DebuggerStepThrough]
        public static void ArgumentIsNotNull([AllowNull][NotNull] object argument, string name)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        [DebuggerStepThrough]
        public static void ArgumentIsNotNull([AllowNull][NotNull] object argument, string name, string message)
        {
            if (argument == null)
            {
                throw new ArgumentException(message, name);
            }
        }

        /// <summary>
        /// Uses IsNullOrWhiteSpace, so "   " is rejected as well as null and the empty string.
        /// </summary>
        [DebuggerStepThrough]
        public static void ArgumentIsNotNullOrEmpty([AllowNull][NotNull] string argument, string name)
        {
            if (string.IsNullOrWhiteSpace(argument))
            {
                throw new ArgumentNullException(name);
            }
        }

        [DebuggerStepThrough]
        public static void ArgumentIsNotNullOrEmpty([AllowNull][NotNull] string argument, string name, string message)
        {
            if (string.IsNullOrWhiteSpace(argument))
            {
                throw new ArgumentException(message, name);
            }
        }

        /// <summary>
        /// Accepts 1 and above. Zero and negatives throw ArgumentOutOfRangeException with the
        /// offending value attached and an empty message.
        /// </summary>
        [DebuggerStepThrough]
        public static void IntegerArgumentPositive(int value, string name)
        {
            if (value < 1)
                throw new ArgumentOutOfRangeException(name, value, string.Empty);
        }

        /// <summary>
        /// A missing value throws ArgumentNullException, kept apart from the out-of-range case so
        /// callers can tell "not given" from "given but 0 or less".
        /// </summary>
        [DebuggerStepThrough]
        public static void IntegerArgumentPositive(int? value, string name)
        {
            if (!value.HasValue)
                throw new ArgumentNullException(name);

            if (value.Value < 1)
                throw new ArgumentOutOfRangeException(name, value.Value, string.Empty);
        }

        /// <summary>
        /// The IntegerPositive overloads apply the same rule, value at least 1, but treat a failure
        /// as bad state and throw InvalidOperationException with the given message. The int?
        /// overload throws the same exception for null.
        /// </summary>
        [DebuggerStepThrough]
        public static void IntegerPositive(Int16 value, string message)
        {
            if (value < 1)
                throw new InvalidOperationException(message);
        }

        [DebuggerStepThrough]
        public static void IntegerPositive(int value, string message)
        {
            if (value < 1)
                throw new InvalidOperationException(message);
        }

        [DebuggerStepThrough]
        public static void IntegerPositive(long value, string message)
        {
            if (value < 1)
                throw new InvalidOperationException(message);
        }

        [DebuggerStepThrough]
        public static void IntegerPositive(int? value, string message)
        {
            if (value == null)
                throw new InvalidOperationException(message);

            if (value < 1)
                throw new InvalidOperationException(message);
        }

        [DebuggerStepThrough]
        public static void IntegerArgumentPositive(long value, string name)
        {
            if (value < 1)
                throw new ArgumentOutOfRangeException(name, value, string.Empty);
        }

        [DebuggerStepThrough]
        public static void IntegerArgumentPositive(long? value, string name)
        {
            if (value == null)
                throw new ArgumentNullException(name);

            if (value < 1)
                throw new ArgumentOutOfRangeException(name, value.Value, string.Empty);
        }

        /// <summary>
        /// Unlike ArgumentIsNotNullOrEmpty, this throws ArgumentNullException carrying both the
        /// name and the message. The check runs before and after trimming, so a whitespace-only
        /// string such as "  " also throws.
        /// </summary>
        [DebuggerStepThrough]
        public static void StringArgumentIsNotNullOrEmpty(string str, string paramName, string message)
        {
            if (string.IsNullOrEmpty(str))
                throw new ArgumentNullException(paramName, message);
            // Trim only changes the local copy; the caller's string is left as passed.
            str = str.Trim();
            if (string.IsNullOrEmpty(str))
                throw new ArgumentNullException(paramName, message);
        }

        /// <summary>
        /// Returns quietly when model binding recorded no errors.
        /// </summary>
        [DebuggerStepThrough]
        public static void IsModelStateValid(ModelStateDictionary modelState, string message = null)
        {
            if (modelState.IsValid)
                return;

            // A non-blank message replaces the collected error texts.
            if (!string.IsNullOrWhiteSpace(message))
            {
                throw new InvalidOperationException(message);
            }

            // Otherwise every error message from every field is gathered and joined with
            // Environment.NewLine, so two failed fields give a two-line exception message.
            var allErrors = modelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage).ToList();
            throw new InvalidOperationException(allErrors.Join(Environment.NewLine));
        }

        [DebuggerStepThrough]
        public static void IsTrue(bool argument, string message)
        {
            if (!argument)
            {
                throw new InvalidOperationException(message);
            }
        }

        [DebuggerStepThrough]
        public static void IsNotTrue(bool argument, string message)
        {
            if (argument)
            {
                throw new InvalidOperationException(message);
            }
        }

        [DebuggerStepThrough]
        public static void IsNull([AllowNull][NotNull] object argument, string message)
        {
            if (argument != null)
            {
                throw new InvalidOperationException(message);
            }
        }

        [DebuggerStepThrough]
        public static void IsNotNull([AllowNull][NotNull] object argument, string message)
        {
            if (argument == null)
            {
                throw new InvalidOperationException(message);
            }
        }

        /// <summary>
        /// Passes for null and for Guid.Empty alike, and any other Guid throws. IsNotNullOrEmpty
        /// below is its exact opposite.
        /// </summary>
        [DebuggerStepThrough]
        public static void IsNullOrEmpty(Guid? argument, string message)
        {
            if (!argument.HasValue || argument.Value.Equals(Guid.Empty))
            {
                return;
            }

            throw new InvalidOperationException(message);
        }

        [DebuggerStepThrough]
        public static void IsEmpty(Guid argument, string message)
        {
            if (argument.Equals(Guid.Empty))
            {
                return;
            }

            throw new InvalidOperationException(message);
        }

        [DebuggerStepThrough]
        public static void IsNotNullOrEmpty([AllowNull][NotNull] Guid? argument, string message)
        {
            if (argument.HasValue && !argument.Value.Equals(Guid.Empty))
            {
                return;
            }

            throw new InvalidOperationException(message);
        }

        [DebuggerStepThrough]
        public static void IsNotEmpty(Guid argument, string message)
        {
            if (!argument.Equals(Guid.Empty))
            {
                return;
            }

            throw new InvalidOperationException(message);
        }

        /// <summary>
        /// Emptiness is judged by the IsNullOrEmpty extension, and this throws when that reports
        /// false.
        /// </summary>
        [DebuggerStepThrough]
        public static void IsNullOrEmpty<TEntity>([AllowNull][NotNull] IEnumerable<TEntity> argument, string message)
        {
            if (!argument.IsNullOrEmpty())
            {
                throw new InvalidOperationException(message);
            }
        }

        [DebuggerStepThrough]
        public static void IsNotNullOrEmpty<TEntity>([AllowNull][NotNull] IEnumerable<TEntity> argument, string message)
        {
            if (argument.IsNullOrEmpty())
            {
                throw new InvalidOperationException(message);
            }
        }

        /// <summary>
        /// Both inputs must be non-null, checked first with ArgumentNullException. The runtime type
        /// must then equal type exactly, so an instance of a derived class fails.
        /// </summary>
        [DebuggerStepThrough]
        public static void ArgumentIsOfType(object argument, Type type, string message)
        {
            ArgumentIsNotNull(argument, "argument");
            ArgumentIsNotNull(type, "type");

            if (type != argument.GetType())
            {
                // message is used as a format string with the type's name in {0}. For example,
                // "Expected {0}" with typeof(string) gives "Expected System.String".
                throw new InvalidOperationException(string.Format(message, type.ToString()));
            }
        }

        [DebuggerStepThrough]
        public static void IsNotNullOrWhiteSpace([AllowNull][NotNull] string value, string message)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new InvalidOperationException(message);
            }
        }

        /// <summary>
        /// Throws when value has any non-whitespace character; null, "" and "  " all pass.
        /// </summary>
        [DebuggerStepThrough]
        public static void IsNullOrWhiteSpace([AllowNull][NotNull] string value, string message)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                throw new InvalidOperationException(message);
            }
        }
    }
}
