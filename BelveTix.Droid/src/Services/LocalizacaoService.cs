/*
 * Starts and stops TrackingService through the application context, picking the start call by the
 * device's SDK level. On Android 8 (O) and later it is started as a foreground service, and below
 * that as a plain service. Stopping uses StopService on every level. Any exception in either
 * method is caught and discarded, so callers get no error back.
 */
using Android.Content;
using BelveTix.DTO;
using BelveTix.Helpers;
using System;
using BelveTix.Services;
using BelveTix.Droid;
using BelveTix.Droid.Helpers;
using Android.OS;

namespace BelveTix.Droid.Services
{
    public class LocalizacaoService : ILocalizacaoService
    {
        public void IniciarServico()
        {
            try
            {
                var context = Android.App.Application.Context;
                // This explicit intent names TrackingService, and PararServico builds the same
                // intent to stop it.
                var intent = new Intent(context, typeof(TrackingService));

                // The two SDK blocks below test opposite conditions (below Tiramisu, and Tiramisu
                // or higher), so exactly one of them runs per call.
                var sdk = Build.VERSION.SdkInt;

                // Até Android 12L (SDK 32)
                if (sdk < BuildVersionCodes.Tiramisu)
                {
                    if (sdk >= BuildVersionCodes.O)
                    {
                        // Both outcomes of the running check call StartForegroundService, so a
                        // service that is already running gets the intent again instead of being
                        // skipped.
                        if (!ServiceUtils.IsServiceRunning(context, Java.Lang.Class.FromType(typeof(TrackingService))))
                        {
                            context.StartForegroundService(intent);
                        }
                        else
                        {
                           context.StartForegroundService(intent);
                        }
                    }
                    else
                    {
                        // StartForegroundService only exists from SDK 26, so older devices use
                        // StartService.
                        context.StartService(intent);
                    }
                }

                // Android 13 (SDK 33) ou superior
                if (sdk >= BuildVersionCodes.Tiramisu)
                {
                    if (!ServiceUtils.IsServiceRunning(context, Java.Lang.Class.FromType(typeof(TrackingService))))
                    {
                        context.StartForegroundService(intent);
                    }
                    else
                    {
                        context.StartForegroundService(intent);
                    }
                }

            }
            catch (Exception)
            {
            }
        }


        public void PararServico()
        {
            try
            {
                var context = Android.App.Application.Context;
                var intent = new Intent(context, typeof(TrackingService));

                var sdk = Build.VERSION.SdkInt;

                // Até Android 12L (SDK 32)
                if (sdk < BuildVersionCodes.Tiramisu)
                {
                    // Each branch makes the identical StopService call, so stopping behaves the
                    // same on every SDK level.
                    if (sdk >= BuildVersionCodes.O)
                    {
                        context.StopService(intent);
                    }
                    else
                    {
                        context.StopService(intent);
                    }
                }

                // Android 13 (SDK 33) ou superior
                if (sdk >= BuildVersionCodes.Tiramisu)
                {
                    context.StopService(intent);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
