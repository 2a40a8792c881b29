/*
 * Checks how binders save to and load from a string-keyed dictionary, including the conversion of
 * saved text to each property's type, their change notifications and the property-name tables of
 * the Exchange utilities. Each test builds its binders directly, with no pane or host involved.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMate.Plugins.Email.Actions;
using AutoMate.Plugins.Email.Binders.Email;
using AutoMate.Plugins.Email.Binders.Exchange;
using AutoMate.Plugins.Email.Data;
using AutoMate.Plugins.Email.Util.Exchange;
using ExchangeUtilities = AutoMate.Plugins.Email.Binders.Exchange.Utilities;

public class BinderTests
{
    [Fact]
    public void ServerBinderIsRebuiltFromItsSavedParameters()
    {
        // Fills properties of several kinds (enums, strings, a bool) so that the second Save must
        // reproduce every key and value of the first; Save gets null as its second argument.
        var binder = new GetAllMessagesBinder
        {
            ConnectionType = ConnectionType.Edit,
            ProtocolType = GetEmailProtocol.Imap,
            Server = "mail.example.org",
            Port = "993",
            Security = "SSL",
            Password = "secret",
            CurrentFolder = "Archive",
            ProxyType = ProxyType.Socks5,
            SaveAttachments = true,
            HasRead = "No",
        };
        var saved = new Dictionary<string, object>();
        binder.Save(saved, null);

        var reopened = new GetAllMessagesBinder();
        reopened.Load(saved);
        var again = new Dictionary<string, object>();
        reopened.Save(again, null);

        // Comparing the two dictionaries whole shows that Load restores every saved entry, not
        // just the two properties checked next.
        Assert.Equal(saved, again);
        Assert.Equal(GetEmailProtocol.Imap, reopened.ProtocolType);
        Assert.Equal("Archive", reopened.CurrentFolder);
    }

    [Fact]
    public void SavedTextIsReadBackAsTheTypeOfEachProperty()
    {
        var binder = new DeleteSingleObjectBinder();
        // Values arrive as text, one in a different case from the enum member, plus a key that no
        // property has; Load must convert or skip them without throwing.
        binder.Load(new Dictionary<string, object>
        {
            ["ProtocolType"] = "webdav",
            ["IgnoreCertificate"] = "True",
            ["ObjectId"] = "AAMk",
            ["NotAProperty"] = 1,
        });

        Assert.Equal(ExchangeProtocol.WebDav, binder.ProtocolType);
        Assert.True(binder.IgnoreCertificate);
        Assert.Equal("AAMk", binder.ObjectId);
    }

    [Fact]
    public void ObjectPropertiesAreSavedAsACopyAndRebuilt()
    {
        var binder = new CreateObjectBinder { ExchangeObjectType = SlimExchangeObjectType.Tasks };
        binder.ObjectProperties.Add(new Property { Name = "Subject", Value = "Report" });
        binder.ObjectProperties.Add(new Property { Name = "DueDate", Value = "2027-01-01" });
        var saved = new Dictionary<string, object>();
        binder.Save(saved, null);
        // Clearing the original list after Save must not reach the saved entry, so the check below
        // fails if Save stored the live list rather than a copy; the order of the entries must
        // survive too.
        binder.ObjectProperties.Clear();

        var reopened = new CreateObjectBinder();
        reopened.Load(saved);

        Assert.Equal(SlimExchangeObjectType.Tasks, reopened.ExchangeObjectType);
        Assert.Equal(new[] { "Subject", "DueDate" }, reopened.ObjectProperties.Select(p => p.Name));
    }

    [Fact]
    public void SettingAValueTellsThePaneOnlyWhenItChanges()
    {
        var binder = new MoveObjectsBinder();
        var changed = new List<string>();
        binder.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

        binder.CurrentFolder = "Contacts";
        // The second assignment repeats the same value, so exactly one notification is expected.
        binder.CurrentFolder = "Contacts";

        Assert.Equal(new[] { "CurrentFolder" }, changed);
    }

    public static TheoryData<string, string[]> RequiredProperties => new()
    {
        { "Appointment", new[] { "Subject", "StartTime", "EndTime", "Body", "Location" } },
        { "Task", new[] { "Subject", "StartDate", "DueDate", "Body" } },
        { "Contact", new[] { "First", "Last", "Company", "JobTitle", "Email", "BusinessPhone", "Street", "City", "State", "ZIPOrPostalCode", "CountryOrRegion" } },
    };

    [Theory]
    [MemberData(nameof(RequiredProperties))]
    public void RequiredPropertiesAreAmongTheCreatableOnes(string type, string[] required)
    {
        // Any type name other than Appointment and Task falls through to the contact names.
        SortedDictionary<string, System.Type> names = type switch
        {
            "Appointment" => ExchangeUtilities.GetAppointmentNames(false),
            "Task" => ExchangeUtilities.GetTaskNames(false),
            _ => ExchangeUtilities.GetContactNames(false),
        };

        Assert.All(required, name => Assert.Contains(name, names.Keys));
    }

    [Fact]
    public void FilterOnlyPropertiesAreOfferedOnlyToFilters()
    {
        // Passing true asks for the table offered to filters, which here also gives each
        // property's type.
        Assert.DoesNotContain("DateTimeReceived", ExchangeUtilities.GetEmailNames(false).Keys);
        Assert.Equal(typeof(System.DateTime), ExchangeUtilities.GetEmailNames(true)["DateTimeReceived"]);
        Assert.Equal(typeof(bool), ExchangeUtilities.GetEmailNames(true)["IsRead"]);
    }
}
