using Intersoft.Crosslight;

// The application's start runs this assembly's ServiceInitializer (UIApplicationDelegate.RunExternalInitializer).
[assembly: AutoInitializeServices]
