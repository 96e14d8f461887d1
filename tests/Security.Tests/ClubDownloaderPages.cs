// Empty types under the names of ClubDownloader's WPF windows and pages, so that Global.cs compiles
// and loads under Mono, which has no WPF. Only Global's field types; nothing here is tested.
namespace ClubDownloader
{
    class MainWindow { }
    class HomePage { }
    class AcceptPage { }
    class DownloadInstallPage { }
}
