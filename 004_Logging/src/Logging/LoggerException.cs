/*
 * Wraps an exception that has already been logged; an empty message with an inner exception takes
 * the inner exception's message.
 */
using System;

namespace RenlaRa.Logging{
	public class LoggerException:Exception{
		public LoggerException():this("", null){
		}
		public LoggerException(string message):this (message, null){
		}
		public LoggerException(Exception innerException):this("", innerException){
		}
		public LoggerException(string message, Exception innerException):base (message == "" && innerException != null ? innerException.Message : message, innerException){
		}
	}
}
