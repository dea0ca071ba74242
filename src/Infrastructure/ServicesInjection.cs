/*
 * Registers the application services with dependency injection. Most are scoped, with one instance
 * per request scope. ScheduleService is a hosted service that the host starts and stops with the
 * application, and SocketService is a single shared instance. SignalR is then added, and the same
 * collection is returned so calls can be chained.
 */
using com.Brimedor.Services.Impls;
using Com.Brimedor.Services.Impls;
using Com.Brimedor.Services.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using System.Diagnostics.CodeAnalysis;

namespace Com.Brimedor.Infrastructure
{
    public static class ServicesInjection
    {
        public static IServiceCollection RegisterServices(this IServiceCollection services)
        {
            services.AddScoped<IMailFactoryService, MailFactoryService>();
            services.AddScoped<ICommonService, CommonService>();
            services.AddScoped<IUserService, UserService>();
            services.AddScoped<IArticleService, ArticleService>();
            services.AddScoped<INotificationService, NotificationService>();
            services.AddScoped<IMailingService, MailingService>();
            services.AddScoped<IAnnotationService, AnnotationService>();
            services.AddHostedService<ScheduleService>();
            services.AddScoped<IArtheraSMPService, ArtheraSMPService>();
            services.AddSingleton<SocketService>();
            services.AddSignalR();
            return services;
        }
    }
}
