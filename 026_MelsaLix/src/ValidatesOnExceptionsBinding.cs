/*
 * Binding that turns exceptions thrown while writing to the source into validation errors,
 * preferring the message of a DataAnnotations ValidationException.
 */
using System.Windows.Controls;
using System.Windows.Data;
using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace MelsaLix
{
    public class ValidatesOnExceptionsBinding : Binding
    {
        /// <summary>
        /// One TargetInvocationException layer is unwrapped, as when a setter is invoked through
        /// reflection; a setter throwing a ValidationException with message X thus yields the error
        /// text X.
        /// </summary>
        private Object exceptionFilterCallback(Object o, Exception e)
        {
            Exception innerMostException = e;
            String message = null;
            if (e is TargetInvocationException &&
            e.InnerException != null)
            {
                innerMostException = e.InnerException;
            }
            ValidationException validationException =
            innerMostException as ValidationException;
            if (validationException != null)
            {
                innerMostException = validationException;
                message = validationException.Message;
            }
            return new ValidationError(
            new ExceptionValidationRule(), o,
            message ?? innerMostException.Message,
            innerMostException);
        }
        public ValidatesOnExceptionsBinding()
        {
            // sets the mandatory properties
            this.ValidatesOnExceptions = true;
            // Both constructors set the same two properties, so either way of creating the binding
            // validates on exceptions.
            this.UpdateSourceExceptionFilter =
            new UpdateSourceExceptionFilterCallback(
            this.exceptionFilterCallback);
        }
        public ValidatesOnExceptionsBinding(string path)
            : base(path)
        {
            // sets the mandatory properties
            this.ValidatesOnExceptions = true;
            this.UpdateSourceExceptionFilter =
            new UpdateSourceExceptionFilterCallback(
            this.exceptionFilterCallback);
        }
    }
}
