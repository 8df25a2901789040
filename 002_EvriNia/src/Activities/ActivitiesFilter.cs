/*
 * Extension methods that sort and filter activity list items: one sort by a chosen key and three
 * filters, by duration band, distance band and training type. Each returns a deferred LINQ query,
 * so nothing runs until enumeration, but the null check on the source throws at call time. Bands
 * are half-open, including the lower bound and excluding the upper one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvriNia.Activities
{
    public static class ActivitiesFilter
    {
        /// <summary>
        /// The LINQ sorts are stable, so items with equal keys keep their input order. An unlisted
        /// sort value throws ArgumentOutOfRangeException, with "sort=" plus the value as its
        /// parameter name.
        /// </summary>
        public static IEnumerable<dravivioActivityListItem> Sort(this IEnumerable<dravivioActivityListItem> activities, Routes.SortedBy sort)
        {
            if (activities == null) throw new ArgumentNullException(nameof(activities));

            switch (sort)
            {
                case Routes.SortedBy.Date:
                    //newest first
                    return activities.OrderByDescending(a => a.StartTime);
                case Routes.SortedBy.TypeOfActivity:
                    // Orders by training type ascending and, within a type, oldest first, the
                    // reverse of the Date order.
                    return activities.OrderBy(a => a.TrainingType).ThenBy(a => a.StartTime);
                case Routes.SortedBy.Duration:
                    //longest first
                    return activities.OrderByDescending(a => a.DurationPrecise);
                case Routes.SortedBy.TSS:
                    //highest first
                    return activities.OrderByDescending(a => a.Activity.StatisticTSS);
                default:
                    throw new ArgumentOutOfRangeException("sort=" + sort);
            }
        }

        public static IEnumerable<dravivioActivityListItem> Limit(this IEnumerable<dravivioActivityListItem> activities, Routes.Duration duration)
        {
            if (activities == null) throw new ArgumentNullException(nameof(activities));

            switch (duration)
            {
                case Routes.Duration.All:
                    return activities;
                case Routes.Duration.Half:
                    // Exactly 30 minutes falls in One, not Half, while 29.9 minutes falls in Half.
                    return activities.Where(a => a.DurationPrecise.TotalMinutes < 30);
                case Routes.Duration.One:
                    return activities.Where(a => a.DurationPrecise.TotalMinutes >= 30 && a.DurationPrecise.TotalMinutes < 60);
                case Routes.Duration.Two:
                    return activities.Where(a => a.DurationPrecise.TotalMinutes >= 60 && a.DurationPrecise.TotalMinutes < 120);
                case Routes.Duration.OverTwo:
                    return activities.Where(a => a.DurationPrecise.TotalMinutes >= 120);
                // Unlisted values throw NotImplementedException whose message is just the word
                // duration.
                default:
                    throw new NotImplementedException(nameof(duration));
            }
        }

        public static IEnumerable<dravivioActivityListItem> Limit(this IEnumerable<dravivioActivityListItem> activities, Routes.Distance distance)
        {
            if (activities == null) throw new ArgumentNullException(nameof(activities));

            switch (distance)
            {
                case Routes.Distance.All:
                    return activities;
                case Routes.Distance.Ten:
                    // Bands compare the raw Distance value, so 9.99 lands in Ten, 10 in Twenty and
                    // 100 in AboveHundred.
                    return activities.Where(a => a.Distance < 10);
                case Routes.Distance.Twenty:
                    return activities.Where(a => a.Distance >= 10 && a.Distance< 20);
                case Routes.Distance.Thirty:
                    return activities.Where(a => a.Distance >= 20 && a.Distance < 30);
                case Routes.Distance.Fifty:
                    return activities.Where(a => a.Distance >= 30 && a.Distance < 50);
                case Routes.Distance.SeventyFive:
                    return activities.Where(a => a.Distance >= 50 && a.Distance < 75);
                case Routes.Distance.Hundred:
                    return activities.Where(a => a.Distance >= 75 && a.Distance < 100);
                case Routes.Distance.AboveHundred:
                    return activities.Where(a => a.Distance >= 100);
                default:
                    throw new NotImplementedException(nameof(distance));
            }
        }

        /// <summary>
        /// Named like LINQ's Select but it filters; the training-type parameter makes overload
        /// resolution pick this method. All returns the source unchanged.
        /// </summary>
        public static IEnumerable<dravivioActivityListItem> Select(this IEnumerable<dravivioActivityListItem> activities, alroVel.Training.dravivioTrainingType trainingType)
        {
            if (activities == null) throw new ArgumentNullException(nameof(activities));

            if (trainingType == alroVel.Training.dravivioTrainingType.All) {
                return activities;
            } else {
                return activities.Where(a => a.TrainingType == trainingType);
            }
        }
    }
}
