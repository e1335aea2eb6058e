/*
 * Checks how RootProxy's setters add a scheme to hosts and map a server host to a local database
 * prefix. These statics are shared by the whole process, so the finally block puts back the saved
 * hosts and the default database name for later tests.
 */
using System;
using Game.Model;
using Xunit;

namespace Game.Tests
{
	/// <summary>The rules that pick the server, the CDN and the local database for the environment the title is given.</summary>
	public class HostRulesTests : OnPhone
	{
		[Fact]
		public void HostsTakeTheirSchemeAndTheDatabaseFollowsTheServerName()
		{
			string server = RootProxy.ServerHost, cdn = RootProxy.CdnServerHost;
			try
			{
				RootProxy.ServerHost = "qa.tim.example";
				RootProxy.UseHttps = false;
				Assert.Equal("http://qa.tim.example", RootProxy.ServerHost);
				RootProxy.UseHttps = true;
				Assert.Equal("https://qa.tim.example", RootProxy.ServerHost);
				// A host that already carries a scheme and port is kept as given, even though
				// UseHttps is true.
				RootProxy.ServerHost = "http://192.168.17.3:3000";
				Assert.Equal("http://192.168.17.3:3000", RootProxy.ServerHost);
				RootProxy.CdnServerHost = "cache.app.example";
				Assert.Equal("http://cache.app.example", RootProxy.CdnServerHost);

				RootProxy.DbName = "https://qa.tim.example";
				Assert.Equal("qa_", RootProxy.DbName);
				// The setter accepts an unknown host, and only the getter throws.
				RootProxy.DbName = "unknown.example";
				Assert.Throws<Exception>(() => RootProxy.DbName);
			}
			finally
			{
				RootProxy.ServerHost = server;
				RootProxy.CdnServerHost = cdn;
				RootProxy.DbName = RootProxy.DEFAULT_SERVER_HOST;
			}
		}
	}
}
