/*
 * Attaches a tunnel-phase handler that consumes Escape and runs the given callback, or closes the
 * window when no callback is given.
 */
using Avalonia.Controls;
using Avalonia.Input;
using System;

namespace App;

internal static class WindowKeyBinding
{
    public static void BindEnterKey(Window window, Action? onEscape = null)
    {
        // Tunnel routing delivers the key to the window before focused child controls receive it.
        window.AddHandler(InputElement.KeyDownEvent, (_, e) =>
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                if (onEscape is not null)
                {
                    onEscape();
                }
                else
                {
                    window.Close();
                }
            }
        }, Avalonia.Interactivity.RoutingStrategies.Tunnel);
    }
}
