// Stand-in for the site's mail server: an SMTP server on 127.0.0.1 (netDumbster speaks the
// protocol) that prints every message it receives until it is stopped. It delivers nothing.
using System;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading;
using netDumbster.smtp;

int port = args.Length > 0 ? int.Parse(args[0]) : 2525;
using SimpleSmtpServer server = Configuration.Configure().WithAddress(IPAddress.Loopback).WithPort(port).Build();
server.MessageReceived += (sender, e) =>
{
    using MailMessage mail = MailMessageMimeParser.ParseMessage(e.Message.Data);
    Console.WriteLine($"From: {e.Message.FromAddress}");
    Console.WriteLine($"To: {string.Join(", ", e.Message.ToAddresses.Select(a => a.Address))}");
    Console.WriteLine($"Subject: {mail.Subject}");
    Console.WriteLine(mail.Body);
    Console.WriteLine($"Attachments: {string.Join(", ", mail.Attachments.Select(a => a.Name))}");
    Console.WriteLine();
};
Console.WriteLine($"SMTP stand-in listening on 127.0.0.1:{port}");
Thread.Sleep(Timeout.Infinite);
