using BelveTix.Droid.Helpers;
using BelveTix.Droid.Services;
using Xamarin.Forms;

// The platform services that the shared app resolves with DependencyService.Get.
[assembly: Dependency(typeof(LocalizacaoService))]
[assembly: Dependency(typeof(PermissaoLocalizacaoService))]
[assembly: Dependency(typeof(PlaySoundService))]
[assembly: Dependency(typeof(PedidoService))]
[assembly: Dependency(typeof(SessaoHelpersAndroid))]
