// Stand-in for an Exchange server: starts StandInExchangeServer on 127.0.0.1 until Enter is pressed.
// Usage: ExchangeServer PORT USER PASSWORD FOLDER[,FOLDER...]   (a/b is folder b inside folder a)
using System;
using System.Threading;
using ExchangeServer;

if (args.Length < 4 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("Usage: ExchangeServer PORT USER PASSWORD FOLDER[,FOLDER...]");
    return 2;
}

using var server = new StandInExchangeServer(port, args[1], args[2], args[3].Split(','));
server.Start();
Console.WriteLine($"Stand-in Exchange server on http://127.0.0.1:{port}/ (Autodiscover, /EWS/Exchange.asmx, /exchange/MAILBOX). Enter stops it.");
if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
return 0;
