/*
 * Exception type carrying only a message, used to report SQLite errors.
 */
using UnityEngine;
using System;

public class SqliteException : System.Exception {
    public SqliteException(string message) : base(message){}
}
