/*
 * Runs two recurring background tasks on cron schedules read from app settings: a bulk mail send,
 * and a job that creates voting reminders and updates project statuses. The constructor parses
 * both expressions and computes each first due time in UTC. ExecuteAsync then wakes every five
 * seconds, runs whichever task is past due, and recomputes that task's next time. Each task
 * resolves its service from a fresh dependency-injection scope and catches its own exceptions, so
 * a failed run does not stop the loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Com.Brimedor.Infrastructure;
using Com.Brimedor.Repositories;
using Com.Brimedor.Services.Interfaces;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using NCrontab;

namespace Com.Brimedor.Services.Impls
{
    public class ScheduleService : BackgroundService
    {
        #region Fields
        private readonly AppSettings _appSettings;
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly IWebHostEnvironment _environment;
        private readonly ILogger<CrontabSchedule> _logger;
        #endregion

        #region Mailing States
        private CrontabSchedule _scheduleForMailing;
        private DateTime _nextRunForMailing;
        #endregion

        #region Scheduled Job States
        private CrontabSchedule _scheduledJob;
        private DateTime _nextRunForJob;
        #endregion

        #region Ctors
        public ScheduleService(IOptions<AppSettings> options, IServiceScopeFactory scopeFactory, IWebHostEnvironment environment, IConfiguration configuration, ILogger<CrontabSchedule> logger)
        {
            _appSettings = options.Value;

            // IncludingSeconds expects six fields with seconds first, so "0 0 * * * *" fires at
            // the top of each hour; a malformed setting throws here, so the service cannot be
            // constructed.
            _scheduleForMailing = CrontabSchedule.Parse(_appSettings.ScheduleSettings.Mailing,
                new CrontabSchedule.ParseOptions { IncludingSeconds = true });
            // Computed from construction time, so occurrences before startup are never run.
            _nextRunForMailing = _scheduleForMailing.GetNextOccurrence(DateTime.UtcNow);

            _scheduledJob = CrontabSchedule.Parse(_appSettings.ScheduleSettings.Job,
               new CrontabSchedule.ParseOptions { IncludingSeconds = true });
            _nextRunForJob = _scheduledJob.GetNextOccurrence(DateTime.UtcNow);

            _scopeFactory = scopeFactory;
            _environment = environment;
            _logger = logger;
        }
        #endregion

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            do
            {
                // Taken once per pass, so the job check below compares against the time before
                // mailing ran.
                var now = DateTime.UtcNow;

                if (now > _nextRunForMailing)
                {
                    await ProcessMailingAsync();
                    // Recomputed from when mailing finished, not from the slot that fired, so
                    // slots passing during a run are skipped. With a 30-second schedule due at
                    // 10:00:00, polled at 10:00:03 and finishing at 10:00:40, the next run is
                    // 10:01:00 and 10:00:30 never runs.
                    _nextRunForMailing = _scheduleForMailing.GetNextOccurrence(DateTime.UtcNow);
                }

                if (now > _nextRunForJob)
                {
                    await ProcessJobAsync();
                    _nextRunForJob = _scheduledJob.GetNextOccurrence(DateTime.UtcNow);
                }

                // Runs start up to about five seconds after they fall due, or later while the
                // other task runs; cancellation during the delay throws and ends the loop.
                await Task.Delay(5000, stoppingToken);
            }
            while (!stoppingToken.IsCancellationRequested);
        }

        private async Task ProcessJobAsync()
        {
            Console.WriteLine("=== JOB START: " + DateTime.UtcNow.ToString("yyyy-MM-dd") + " ===");

            // A scope per run gives scoped services a lifetime bounded by this run rather than by
            // the long-lived background service.
            using (var scope = _scopeFactory.CreateScope())
            {
                try
                {
                    var _articleService = scope.ServiceProvider.GetRequiredService<IArticleService>();
                    // If creating reminders throws, the status update is skipped for this run.
                    await _articleService.CreateVotingReminderNotification();
                    await _articleService.UpdateProjectStatusAfter7Days();
                }
                catch (Exception ex)
                {
                    // Only the stack trace is printed, not the exception message.
                    Console.WriteLine("JOB EXEC ERROR: " + ex.StackTrace);
                }
            }

            Console.WriteLine("=== JOB END: " + DateTime.UtcNow.ToString("yyyy-MM-dd") + " ===");
        }

        private async Task ProcessMailingAsync()
        {
            Console.WriteLine("=== BULK SENDING MAIL START: " + DateTime.UtcNow.ToString("yyyy-MM-dd") + " ===");

            using (var scope = _scopeFactory.CreateScope())
            {
                try
                {
                    var _mailFactoryService = scope.ServiceProvider.GetRequiredService<IMailFactoryService>();
                    await _mailFactoryService.BulkSendMails();

                }
                catch (Exception ex)
                {
                    Console.WriteLine("SENDING MAIL ERROR: " + ex.StackTrace);
                }
            }

            Console.WriteLine("=== BULK SENDING MAIL END: " + DateTime.UtcNow.ToString("yyyy-MM-dd") + " ===");
        }
    }
}
