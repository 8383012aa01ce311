/*
 * WPF converter that picks a template resource for a course from Public/CourseTemplate.xaml. It
 * returns "noCourse" when the course has neither a ClassID nor an exam list, and "courseExam"
 * otherwise. Converting back is not supported.
 */
using TelroNor.OAuth;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TelroNor.Public
{
    public class SchoolConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;
            O_Course course = value as O_Course;
            // The resource dictionary is loaded from its source again on every conversion.
            ResourceDictionary resource = new ResourceDictionary();
            resource.Source = new Uri("Public/CourseTemplate.xaml", UriKind.RelativeOrAbsolute);
            if (course.ClassID == null && course.exam == null) //非精确判断
                return resource["noCourse"];
            return resource["courseExam"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
