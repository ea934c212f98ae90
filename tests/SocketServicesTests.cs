/*
 * Exercises SocketMultiClientListner and SocketClient over a real TCP connection on port 399, and
 * the ReceivedMessageHandling framing helper on its own. Frames end with ">\r". The listener hands
 * its callback the frame without that terminator, keeping the "\r" before it. A request sent by
 * SocketClient arrives with a number and ";" in front of it. The reply's text up to its first ";"
 * is gone from what MessageReceiveEvent delivers. Each socket test first waits until the port can
 * be bound, and in its finally block closes the clients before the listener, with a pause between.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SocketServices;
using Xunit;

[Collection("Controller")]
public class SocketServicesTests
{
    [Fact]
    public void ClientsAndListener_ExchangeFramedMessages_EachClientGetsItsOwnReply()
    {
        WaitForFreePort(399);
        var requests = new BlockingCollection<string>();
        SocketMultiClientListner listener = null;
        // The callback refers to listener itself, so the variable is declared before it is
        // assigned. Each reply goes to e.UserId, the connection that sent the request.
        listener = new SocketMultiClientListner((s, e) =>
        {
            requests.Add(e.Message);
            // Reply with the client's own counter; the text echoes the request's command.
            string[] parts = e.Message.Split(';');
            // Example: for "0;Conn1;Message;AMO=1\r", parts[0] is "0" and parts[3] is "AMO=1\r".
            // This gives "0;AMO=1 OK>\r", which the client delivers as "AMO=1 OK>\r".
            listener.Send(parts[0] + ";" + parts[3].TrimEnd('\r') + " OK>\r", e.UserId);
        });
        var first = new SocketClient();
        var second = new SocketClient();
        try
        {
            var firstReplies = new BlockingCollection<string>();
            var secondReplies = new BlockingCollection<string>();
            first.MessageReceiveEvent += (s, e) => firstReplies.Add(e.Message);
            second.MessageReceiveEvent += (s, e) => secondReplies.Add(e.Message);

            first.Send("Conn1;Message;AMO=1\r>\r");
            // Waits up to 5 seconds for the callback to hand over the request through the blocking
            // collection.
            Assert.True(requests.TryTake(out string request, 5000));
            Assert.Equal("0;Conn1;Message;AMO=1\r", request);
            Assert.True(firstReplies.TryTake(out string reply, 5000));
            Assert.Equal("AMO=1 OK>\r", reply);

            second.Send("Conn2;Message;ASP\r>\r");
            Assert.True(secondReplies.TryTake(out reply, 5000));
            Assert.Equal("ASP OK>\r", reply);

            // The first client's counter moved on to 1 after its reply.
            first.Send("Conn1;Message;AMO=0\r>\r");
            Assert.True(firstReplies.TryTake(out reply, 5000));
            Assert.Equal("AMO=0 OK>\r", reply);
            // The second client has received no extra message, so the first client's reply went
            // only to its own connection.
            Assert.Equal(0, secondReplies.Count);
        }
        finally
        {
            // Clients close first, so the listener side is not left holding the port.
            first.Close();
            second.Close();
            Thread.Sleep(300);
            listener.Close();
        }
    }

    [Fact]
    public void Listener_ReplyAfterAnEarlierClientLeft_ReachesTheClientThatAsked()
    {
        WaitForFreePort(399);
        var requests = new BlockingCollection<SocketReceiveEventArgs>();
        // Requests are kept whole, so the test can reply later to the UserId of the request.
        var listener = new SocketMultiClientListner((s, e) => requests.Add(e));
        var first = new SocketClient();
        var second = new SocketClient();
        var third = new SocketClient();
        try
        {
            var secondReplies = new BlockingCollection<string>();
            var thirdReplies = new BlockingCollection<string>();
            second.MessageReceiveEvent += (s, e) => secondReplies.Add(e.Message);
            third.MessageReceiveEvent += (s, e) => thirdReplies.Add(e.Message);
            second.Send("Conn2;Message;ASP\r>\r");
            Assert.True(requests.TryTake(out SocketReceiveEventArgs request, 5000));

            // The first client leaves before the reply is sent.
            first.Close();
            Thread.Sleep(300);
            // The reply is sent after the first connection is gone. The assertions check that it
            // still reaches the second client, which asked, and not the third, which sent nothing.
            listener.Send("0;ASP OK>\r", request.UserId);

            Assert.True(secondReplies.TryTake(out string reply, 5000));
            Assert.Equal("ASP OK>\r", reply);
            Assert.Equal(0, thirdReplies.Count);
        }
        finally
        {
            second.Close();
            third.Close();
            Thread.Sleep(300);
            listener.Close();
        }
    }

    [Fact]
    public void Client_RepliesSentBackToBack_ArriveWholeAndInOrder()
    {
        WaitForFreePort(399);
        var requests = new BlockingCollection<SocketReceiveEventArgs>();
        var listener = new SocketMultiClientListner((s, e) => requests.Add(e));
        var client = new SocketClient();
        try
        {
            var replies = new BlockingCollection<string>();
            client.MessageReceiveEvent += (s, e) => replies.Add(e.Message);
            client.Send("Conn1;Message;ASP\r>\r");
            Assert.True(requests.TryTake(out SocketReceiveEventArgs request, 5000));

            // 10000 replies are written without waiting, so several can arrive in one read or be
            // cut between reads. Each must still come out as one message, in the order it was
            // sent.
            for (int i = 0; i < 10000; i++)
                listener.Send("0;" + i + ">\r", request.UserId);

            for (int i = 0; i < 10000; i++)
            {
                Assert.True(replies.TryTake(out string reply, 5000));
                Assert.Equal(i + ">\r", reply);
            }
        }
        finally
        {
            client.Close();
            Thread.Sleep(300);
            listener.Close();
        }
    }

    [Fact]
    public void Listener_FrameSplitOverChunks_IsDeliveredAndReadingGoesOn()
    {
        WaitForFreePort(399);
        var requests = new BlockingCollection<string>();
        var listener = new SocketMultiClientListner((s, e) => requests.Add(e.Message));
        // A plain socket lets the test choose exactly where the byte stream is cut, and it writes
        // the numeric prefix itself.
        var raw = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        try
        {
            raw.Connect(Dns.GetHostName(), 399);
            // The first frame is cut inside its command. The pause makes it likely to arrive as a
            // read of its own.
            raw.Send(Encoding.ASCII.GetBytes("0;C;Message;AMO"));
            Thread.Sleep(300);
            // This chunk completes the first frame and carries a whole second one, so both
            // callbacks must follow, in order.
            raw.Send(Encoding.ASCII.GetBytes("=1\r>\r1;C;Message;ASP\r>\r"));
            Assert.True(requests.TryTake(out string request, 5000));
            Assert.Equal("0;C;Message;AMO=1\r", request);
            Assert.True(requests.TryTake(out request, 5000));
            Assert.Equal("1;C;Message;ASP\r", request);
            Thread.Sleep(300);
            // A further frame after a pause shows that reading goes on once the split frame has
            // been joined.
            raw.Send(Encoding.ASCII.GetBytes("2;C;Message;AMO\r>\r"));
            Assert.True(requests.TryTake(out request, 5000));
            Assert.Equal("2;C;Message;AMO\r", request);
        }
        finally
        {
            raw.Close();
            Thread.Sleep(300);
            listener.Close();
        }
    }

    [Fact]
    public void GetMessageToSend_JoinsSplitFramesAndKeepsTheRest()
    {
        // GetMessageToSend joins the kept partial text with the new chunk. It returns the text
        // through the first terminator, terminator included, and leaves the rest in partial.
        // Without a terminator it returns "" and keeps everything.
        var handling = new ReceivedMessageHandling();
        string partial = "";
        Assert.Equal("", handling.GetMessageToSend("0;12", ">\r", ref partial));
        Assert.Equal("0;12", partial);
        // "0;12" plus "34>\r1;OK" is "0;1234>\r1;OK": the text through ">\r" is returned, and
        // "1;OK" is kept.
        Assert.Equal("0;1234>\r", handling.GetMessageToSend("34>\r1;OK", ">\r", ref partial));
        Assert.Equal("1;OK", partial);
        Assert.Equal("1;OK>\r", handling.GetMessageToSend(">\r", ">\r", ref partial));
        Assert.Equal("", partial);
    }

    [Fact]
    public void GetMessageToSend_TerminatorSplitOverChunks_EndsTheFrameThere()
    {
        var handling = new ReceivedMessageHandling();
        string partial = "";
        // The chunk ends with only ">", half the terminator, so no frame is complete yet.
        Assert.Equal("", handling.GetMessageToSend("0;12>", ">\r", ref partial));
        // The "\r" at the start of this chunk completes ">\r" across the chunk boundary, so the
        // frame ends there.
        Assert.Equal("0;12>\r", handling.GetMessageToSend("\r1;OK", ">\r", ref partial));
        Assert.Equal("1;OK", partial);
    }

    /// <summary>
    /// Stops the suite's communicator first, then tries to bind the port every 500 ms for up to two
    /// minutes. The probe is closed in finally whether or not the bind worked, and the last
    /// SocketException is rethrown once the time is up.
    /// </summary>
    private static void WaitForFreePort(int port)
    {
        Tests.CommunicationTestHelper.StopCommunicator();
        DateTime end = DateTime.Now.AddMinutes(2);
        while (true)
        {
            var probe = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                probe.Bind(new IPEndPoint(IPAddress.Any, port));
                return;
            }
            catch (SocketException)
            {
                if (DateTime.Now > end)
                    throw;
                Thread.Sleep(500);
            }
            finally
            {
                probe.Close();
            }
        }
    }
}
