using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace APICalsarex
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.AddControllers();

            var app = builder.Build();
            app.MapControllers();
            app.Run();
        }
    }
}
