/*
 * Checks that clearing the shared image list publishes exactly one navigation, to the start view,
 * and drops the selection.
 */
using System.Collections.Generic;
using Common.ImageLogic.ImageLogics.ImageContainer;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.CommonEvents.NavigationEvents;
using Xunit;

namespace Air.Tests
{
    public class ImageListTests
    {
        [Fact]
        public void ClearingTheListSendsTheViewerToItsStart()
        {
            var navigated = new List<NavigateModuleNamesEnum>();
            // Subscribed with the default publisher-thread option, the handler runs inside
            // Publish, so navigated is already filled when ClearSession returns.
            EventContainer.EventInstance.EventAggregator.GetEvent<NavigateToModule>().Subscribe(navigated.Add);

            AllImages.InstanceSet.ClearSession();

            Assert.Equal(NavigateModuleNamesEnum.StartView, Assert.Single(navigated));
            Assert.Null(AllImages.InstanceGet.GetSelectedFullImage());
        }
    }
}
