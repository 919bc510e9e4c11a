/*
 * Prism event with no payload; subscribers such as the issues collection clear their data when a
 * logout is published.
 */
using Prism.Events;

namespace CalsaTo.Integrations.Mvvm.Events;

public class LogoutEvent : PubSubEvent
{
}
