/*
 * Declares the callback signature for events whose payload is a stringEventArgs.
 */
namespace WebWindow;

public delegate void stringEventHandler(object sender, stringEventArgs e);
