/*
 * Declares a panel that keeps the default Panel behaviour and adds nothing.
 */
namespace chat.controller.uiPanels
{
    public class DeveloperFeedbackController : Panel
    {
    }
}
