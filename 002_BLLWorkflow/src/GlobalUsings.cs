// The services name the data layer's ApplicationContext namespace by its last part.
global using ApplicationContext = DAL.Workflow.ApplicationContext;
