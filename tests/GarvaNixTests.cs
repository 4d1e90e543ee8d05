/*
 * Runs a Python test server for the GarvaNix client library and drives that client through its
 * factory methods against it: user creation and lookup, friendship invitations, messages, own and
 * other users' saves, and the error texts for broken saves. Every request goes through Done, which
 * starts it and polls its status, so each test reads as plain sequential steps. xUnit shares one
 * server per test class through IClassFixture, so server state outlives a single test and each new
 * user gets a unique nick. The last two tests start the game itself with its test-cycle settings
 * pointed at the same server and read the analytics events the cycle records.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Xunit;
using Zenmetor.AsyncNetworking;
using Zenmetor.AsyncNetworking.GarvaNix;
using Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization;

/// <summary>The GarvaNix server stand-in on a free port, for the tests of one class.</summary>
public class GarvaNixServer : IDisposable
{
	readonly Process process;
	public readonly string Url;

	public GarvaNixServer()
	{
		string root = AppContext.BaseDirectory;
		// Walks up parent directories from the test binaries' folder until one holds the server
		// script, which then serves as the process's working directory.
		while (!File.Exists(Path.Combine(root, "stubs/Servers/garvanix_server.py")))
			root = Path.GetDirectoryName(root);
		// Port 0 lets the operating system pick a free port, so parallel runs don't collide.
		process = Process.Start(new ProcessStartInfo("python3", "stubs/Servers/garvanix_server.py --port 0") { WorkingDirectory = root, RedirectStandardOutput = true });
		// Blocks until the server prints its first line, so the fixture is ready only once the
		// server is listening; the port is the last space-separated word of that line.
		string listening = process.StandardOutput.ReadLine();
		Url = "http://" + listening.Substring(listening.LastIndexOf(' ') + 1);
	}

	public void Dispose()
	{
		// Killing the process is the only shutdown; the server gets no request to stop.
		process.Kill();
		process.Dispose();
	}
}

/// <summary>The GarvaNix client through its factory against the server stand-in, and the game's test cycle.</summary>
public class GarvaNixTests : IClassFixture<GarvaNixServer>
{
	/// <summary>
	/// The same client under two types: the concrete one for building request classes directly
	/// (friends, outgoing invitations), the interface for its factory methods.
	/// </summary>
	readonly GarvaNixAsyncNetworking networking;
	readonly IAsyncNetworking net;
	readonly GarvaNixServer server;

	public GarvaNixTests(GarvaNixServer server)
	{
		this.server = server;
		networking = new GarvaNixAsyncNetworking(server.Url, "test.sku", "1.0.0", "UUID", "id", "us", "en", "APPLE", "FACEBOOK");
		net = networking;
	}

	/// <summary>Executes the request and waits until it is no longer pending.</summary>
	static T Done<T>(T request) where T : IRequest
	{
		request.Execute();
		// Polls every 10 ms for at most 500 rounds, about 5 s; a request still pending then is
		// returned as it is, so the callers' status asserts catch a timeout.
		for (int i = 0; i < 500 && request.status == RequestStatus.Pending; i++)
			Thread.Sleep(10);
		return request;
	}

	UserIdentity NewUser(string name)
	{
		// A fresh GUID suffix keeps nicks unique, since the shared server keeps users created by
		// earlier tests.
		IUserCreationRequest created = Done(net.CreateUserCreationRequest(name + Guid.NewGuid().ToString("N"), "pw"));
		Xunit.Assert.Equal(RequestStatus.Success, created.status);
		return (UserIdentity)created.userIdentity;
	}

	ServerMessage[] Inbox(UserIdentity user)
	{
		ReceiveMessagesRequest inbox = (ReceiveMessagesRequest)Done(net.CreateReceiveMessagesRequest(user));
		Xunit.Assert.True(inbox.status == RequestStatus.Success, inbox.failureDetails);
		return inbox.messages;
	}

	[Fact]
	public void TwoUsersFindInviteBefriendMessageAndShareTheirSaves()
	{
		UserIdentity a = NewUser("a"), b = NewUser("b");
		FindUserByNickRequest find = (FindUserByNickRequest)Done(net.CreateFindUserByNickRequest(a, b.uniqueGameNick));
		UserIdentity found = (UserIdentity)find.user;
		Xunit.Assert.Equal(new[] { b.userId, b.avatarId }, new[] { found.userId, found.avatarId });
		// An unknown nick fails with the server's code instead of returning an empty user.
		Xunit.Assert.Equal("GARVANIX_USER_DOESNT_EXISTS", Done(net.CreateFindUserByNickRequest(a, "nobody")).failureCode);

		// a invites b: the invitation is a's outgoing one and b's message; b inviting back makes them friends.
		Xunit.Assert.Equal(RequestStatus.Success, Done(net.CreateSendFriendshipInvitationRequest(a, found, "join me")).status);
		// Single() also asserts that exactly one invitation is outgoing.
		OutgoingFriendshipInvitation invitation = Done(new OutgoingFriendshipInvitationsRequest(networking, a)).invitations.Single();
		Xunit.Assert.Equal(b.userId, ((UserIdentity)invitation.alien).userId);
		Xunit.Assert.Equal("join me", ((FriendshipInvitationMessageData)invitation.data).text);
		Done(net.CreateSendFriendshipInvitationRequest(b, a, "ok"));
		// Once b invites back, a's outgoing list comes back null, not empty.
		Xunit.Assert.Null(Done(new OutgoingFriendshipInvitationsRequest(networking, a)).invitations);
		Xunit.Assert.Equal(b.avatarId, ((UserIdentity)Done(new GetFriendsRequest(networking, a)).friends.Single()).avatarId);
		Xunit.Assert.Equal(a.uniqueGameNick, ((UserIdentity)Done(new GetFriendsRequest(networking, b)).friends.Single()).uniqueGameNick);

		// a message with a nested list, next to the invitation; b dismisses both.
		ClientMessage gift = new ClientMessage { recipient = new IUserIdentity[] { b } };
		gift.data = new DictionaryMessageData { dictionary = new Dictionary<string, object> { { "item", "ammo" }, { "counts", new List<object> { 1, 2 } } } };
		Xunit.Assert.Equal(RequestStatus.Success, Done(net.CreateSendMessageRequest(a, gift)).status);
		ServerMessage[] inbox = Inbox(b);
		// The test relies on the inbox order: the invitation first, then the message.
		Xunit.Assert.Equal("join me", ((FriendshipInvitationMessageData)inbox[0].data).text);
		Dictionary<string, object> received = ((DictionaryMessageData)inbox[1].data).dictionary;
		Xunit.Assert.Equal(a.uniqueGameNick, inbox[1].origin);
		Xunit.Assert.Equal("ammo", received["item"]);
		// The nested list arrives as a list of objects whose elements compare equal to the ones
		// sent.
		Xunit.Assert.Equal(new object[] { 1, 2 }, (IEnumerable<object>)received["counts"]);
		Xunit.Assert.Equal(RequestStatus.Success, Done(net.CreateDismissMessagesRequest(b, inbox)).status);
		Xunit.Assert.Empty(Inbox(b));
		// a still holds one message, which can only be b's invitation back.
		Xunit.Assert.Single(Inbox(a));

		// a writes into b's save, next to what b wrote, and reads it back.
		Done(net.CreateWriteSaveDataRequest(b, new Dictionary<string, object> { { "level", 7 } }));
		Xunit.Assert.Equal(RequestStatus.Success, Done(net.CreateWriteAlienSaveDataRequest(a, b, new Dictionary<string, object> { { "gift", "ammo" } })).status);
		ReadAlienSaveDataRequest read = (ReadAlienSaveDataRequest)Done(net.CreateReadAlienSaveDataRequest(a, b, new[] { "level", "gift", "other" }));
		// The int 7 comes back as the string "7", and the never-written key "other" is missing
		// from the result rather than present with a null.
		Xunit.Assert.Equal(new Dictionary<string, object> { { "gift", "ammo" }, { "level", "7" } }, read.data);
	}

	[Fact]
	public void ReadingASaveFailsWhenItsCollectionIsMissingEmptyOrMalformed()
	{
		UserIdentity user = NewUser("c");
		string[] keys = { "0" };
		// A user who never wrote a save gets the content error; an empty write yields the
		// empty-list error; an attribute with no values yields a general failure and null data.
		Xunit.Assert.Equal("Invalid save data content received from garvaNix", Done(net.CreateReadSaveDataRequest(user, keys)).failureDetails);
		Done(net.CreateWriteSaveDataRequest(user, new Dictionary<string, object>()));
		Xunit.Assert.Equal("Save data attributes list is empty", Done(net.CreateReadSaveDataRequest(user, keys)).failureDetails);
		// An attribute without values.
		Done(net.CreateWriteSaveDataRequest(user, new Dictionary<string, object> { { "0", new List<Collection.Attribute.Value>() } }));
		ReadSaveDataRequest read = (ReadSaveDataRequest)Done(net.CreateReadSaveDataRequest(user, keys));
		Xunit.Assert.Equal(new[] { Request.GENERAL_FAILURE_CODE_STRING, "Invalid attribute received" }, new[] { read.failureCode, read.failureDetails });
		Xunit.Assert.Null(read.data);
	}

	/// <summary>A sequence of one child request, done when the child succeeds.</summary>
	sealed class OneStep : CompositeRequest
	{
		readonly Request child;
		public OneStep(Request child) { this.child = child; }
		/// <summary>
		/// Success is set only in the callback, that is, after the child request is done.
		/// </summary>
		public override void StartRequestSequence() { WrapChildRequestExecution(child, () => status = RequestStatus.Success); }
	}

	[Fact]
	public void ACompositeRequestCancelledBeforeItsFirstChildStillRuns()
	{
		OneStep sequence = new OneStep((Request)net.CreateUserCreationRequest("s" + Guid.NewGuid().ToString("N"), "pw"));
		// Cancel followed by Reset must bring the sequence back to NotStarted, so a later Execute
		// still runs the child.
		sequence.Cancel();
		sequence.Reset();
		Xunit.Assert.Equal(RequestStatus.NotStarted, sequence.status);
		sequence.Execute();
		for (int i = 0; i < 500 && sequence.status == RequestStatus.Pending; i++)
			Thread.Sleep(10);
		Xunit.Assert.Equal(RequestStatus.Success, sequence.status);
	}

	[Fact]
	public void TheGamesTestCycleLogsInWhenItsUserExists()
	{
		using (Game game = new Game())
		{
			Assets.Register();
			XmlNode settings = Config.instance.GarvaNixTestConfigNode;
			settings.Attributes["server_url"].Value = server.Url;
			// A 0.1 s restart interval makes a second cycle start almost at once; in that cycle
			// the nick already exists, so creation turns into a login.
			settings.Attributes["restart_interval_sec"].Value = "0.1";
			int from = CFlurry.Events.Count;
			game.Start("menu");
			// Frames run with real sleeps because the network requests finish in wall-clock time,
			// not game time; the loop stops at the first login event, 500 rounds at most.
			for (int i = 0; i < 500 && !CFlurry.Events.Skip(from).Any(e => e.StartsWith("GSNT_USER_LOGIN")); i++)
			{
				game.Run("frames 1");
				Thread.Sleep(20);
			}
			// Suspending the cycle fixes the event list before it is read.
			GarvaNixNetworkTests.Suspend();
			// Only the first word of each event, its name, is compared.
			string[] events = CFlurry.Events.Skip(from).Select(e => e.Split(' ')[0]).ToArray();
			// The second cycle's creation finds the nick taken and logs in instead.
			Xunit.Assert.Equal(new[] { "GSNT_USER_CREATION", "GSNT_WRITE_DATA__4_64", "GSNT_READ_DATA__4_64",
				"GSNT_USER_CREATION", "GSNT_USER_LOGIN", "GSNT_WRITE_DATA__4_64", "GSNT_READ_DATA__4_64" }, events);
			Xunit.Assert.Contains("data size=256", CFlurry.Events.Skip(from).ElementAt(2));
		}
	}

	[Fact]
	public void TheGamesTestCycleStaysOffAfterAResumeWhenItsSettingsLackTheIdPrefix()
	{
		using (Game game = new Game())
		{
			Assets.Register();
			XmlNode settings = Config.instance.GarvaNixTestConfigNode;
			settings.Attributes["server_url"].Value = server.Url;
			settings.Attributes["restart_interval_sec"].Value = "0.1";
			// With the id prefix gone, the cycle must not start, nor may pausing and resuming the
			// app start it.
			settings.Attributes.RemoveNamedItem("id_prefix");
			int from = CFlurry.Events.Count;
			game.Start("menu");
			game.Run("pause on", "pause off");
			for (int i = 0; i < 20; i++)
			{
				game.Run("frames 1");
				Thread.Sleep(20);
			}
			Xunit.Assert.DoesNotContain("[exception]", game.Output);
			Xunit.Assert.DoesNotContain(CFlurry.Events.Skip(from), e => e.StartsWith("GSNT"));
		}
	}
}
