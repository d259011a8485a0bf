// A stand-in for the controller program: a websocket server on ws://localhost:3000 that sends each
// line typed on standard input to every connected scene as a JSON string (TURN_ON goes as
// "TURN_ON") and prints each message a scene sends back (LEFT LIGHT, RIGHT LIGHT, BLINDS).
using System;
using System.Text.Json;
using WebSocketSharp;
using WebSocketSharp.Server;

class Scene : WebSocketBehavior
{
    protected override void OnMessage(MessageEventArgs e) => Console.WriteLine(e.Data);
}

static class Program
{
    static void Main()
    {
        var server = new WebSocketServer("ws://localhost:3000");
        server.AddWebSocketService<Scene>("/");
        server.Start();
        Console.WriteLine("Controller on ws://localhost:3000: type a command (TURN_ON, RIGHT, BLINDS, ...) and Enter.");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            server.WebSocketServices["/"].Sessions.Broadcast(JsonSerializer.Serialize(line.Trim()));
        }
        server.Stop();
    }
}
