using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EMPQ_Control;
using GeräteKonfiguration;
using Xunit;
using static Tests.EmpqDeviceTests;

namespace Tests
{
    /// <summary>
    /// 013's device configuration (EMPQ_SETTINGS) as the control keeps it: saved to and loaded from
    /// an XML file (GeräteKonfiguration.Konfiguration), edited through the working copies of the
    /// event page, and the check that keeps a time event in use from being deleted.
    /// </summary>
    public class EmpqControlTests
    {
        /// <summary>The default configuration with a limit event, a metering, an SMS and a curve linked to events.</summary>
        static EMPQ_SETTINGS Sample()
        {
            var config = new EMPQ_SETTINGS(true, null);
            var es = config.EventSettings;
            // A limit event as the page makes it (its name is made from its attributes).
            es.Events.Add(new Event_Notifyable(null, config) { ID = 13, Type = EventType.E_LIMITEXCEEDING, Source_ID = 3007, Limit = 4.6f, Hysteresis = 0.1f }.CreateEVENT(config));
            es.Events.Add(new E_TIMEEVENT { ID = 14, TimeEvent_ID = 6 });
            var metering = new ACT_STARTMETERING { ID = 9, Name = "Messung", TimeEvent_ID = 3, MaxDuration = 7200 };
            metering.MeteringMPs.Add(new ACT_STARTMETERING.Metering_MP { ID = 1, MP_Source_ID = 300, MP_RecordType = MP_RecordType.Max });
            es.Actions.Add(metering);
            es.Actions.Add(new ACT_SMS { ID = 10, Name = "Bereitschaft", TelNo1 = "0170123", TelNo2 = "0171456" });
            es.EventControlledActions.Add(new EVENTCONTROLLEDACTION { ID = 1, Event_ID = 13, Action1_ID = 5, Action2_ID = 10 });
            es.EventControlledActions.Add(new EVENTCONTROLLEDACTION { ID = 2, Event_ID = 14, Action1_ID = 9 });
            return config;
        }

        [Fact]
        public void Settings_SavedAndLoaded_AndThroughTheEventPageCopies_StayEqual()
        {
            EMPQ_SETTINGS config = Sample();
            string file = TestSystem.NewSystemDir() + "EMPQ.xml";
            Assert.Null(Konfiguration.SaveToFile(file, config));
            object loaded;
            Assert.Null(Konfiguration.LoadFromFile(file, typeof(EMPQ_SETTINGS), out loaded));
            var back = (EMPQ_SETTINGS)loaded;
            Assert.Equal(Xml(config), Xml(back));
            Assert.Equal(13, back.TimeEvents.Count);
            Assert.IsType<TIMEEVENT_PULSE>(back.TimeEvents[12]);
            Assert.Equal(14, back.EventSettings.Events.Count);
            Assert.Equal(new ushort[] { 300 }, ((ACT_STARTMETERING)back.EventSettings.Actions[8]).MeteringMPs.Select(m => m.MP_Source_ID));
            Assert.IsType<RS485_PNET>(back.RS485_Settings);

            // The event page (ConfigEreignisse) edits copies and writes them back on OK.
            var events = back.EventSettings.Events.Select(e => new Event_Notifyable(null, back, e)).ToList();
            var actions = back.EventSettings.Actions.Select(a => new Action_Notifyable(null, back, a)).ToList();
            Assert.Equal("0170123", actions[9].Addr1);
            back.EventSettings.Events = events.Select(e => e.CreateEVENT(back)).ToList();
            back.EventSettings.Actions = actions.Select(a => a.CreateACTION()).ToList();
            Assert.Equal(Xml(config), Xml(back));

            // An event with the attributes of one in the list is found whatever its ID; a new ID is the lowest free one.
            var copy = new Event_Notifyable(null, back, new E_TIMEEVENT { ID = 99, TimeEvent_ID = 6 });
            Assert.Same(events[13], copy.FindEventWithSameAttributes(events));
            copy.TimeEvent_ID = 7;
            Assert.Null(copy.FindEventWithSameAttributes(events));
            Assert.Equal(15, copy.getNextID(events));
        }

        [Fact]
        public void TimeEventInUse_IsUsedBy_NamesItsUsers()
        {
            EMPQ_SETTINGS config = Sample();
            // 1: averaging and data recordings 1-9; 2: trend power; 3: the metering; 6: an event; 4: nothing.
            Assert.Equal(10, TIMEEVENT.IsUsedBy(1, config).Count);
            Assert.Same(config.BasicSettings, TIMEEVENT.IsUsedBy(2, config).Single());
            Assert.IsType<ACT_STARTMETERING>(TIMEEVENT.IsUsedBy(3, config).Single());
            Assert.IsType<E_TIMEEVENT>(TIMEEVENT.IsUsedBy(6, config).Single());
            Assert.Empty(TIMEEVENT.IsUsedBy(4, config));
        }

        [Fact]
        public void TimeEventFind_SearchesANewConfiguration()
        {
            var config = new EMPQ_SETTINGS(true, null);
            Assert.Same(config.TimeEvents[5], TIMEEVENT.Find(config.TimeEvents[5].ID));
        }
    }
}
